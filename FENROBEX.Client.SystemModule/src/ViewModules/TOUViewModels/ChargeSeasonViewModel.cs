/*
 * Edits one season or special-day row of a charge. It keeps a ChargeSeasonAndSpecialDaysData
 * record that holds the chosen season record, the week structure and the day/step group data, and
 * it rebuilds BaseSetList whenever the week structure changes. The week structures on offer depend
 * on the billing week start day in configuration, and a stored structure that is not on offer is
 * mapped to its counterpart. In the Steps calculation method the season is not picked from
 * SeasonsVM but replaced by a whole-year record built here. The string indexer validates SeasonsVM
 * and SelectedSeason and keeps the shared ChargesErrorList of TOUMainViewModel in step with the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Translator;
using FENROBEX.Client.SystemModule.Utils;
using static FENROBEX.Client.SystemModule.Utils.DayClockAndStepsUtils;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class ChargeSeasonViewModel : ChargeBaseViewModel
    {
        /// <summary>
        /// View model of the chosen season. In Steps mode it wraps the synthetic record from
        /// InitStepsSelection, so it is not an item of _planBaseCollection.
        /// </summary>
        private PlanBaseViewModel _selectedSeason;
        private ChargeCommonViewModel _parent;
        private ObservableCollection<PlanBaseViewModel> _planBaseCollection;
        /// <summary>
        /// Record that every selection here reads and writes, and that
        /// GetChargeSeasonAndSpecialDaysData hands out. The constructor either adopts the caller's
        /// record or creates a new one.
        /// </summary>
        private ChargeSeasonAndSpecialDaysData _chargeSeasonAndSpecialDaysData;
        private ChargeMeasurementData _chargeCommonData;
        private bool _isSpecial;
        private bool _isOnLoadSeasonPage;      
        private bool _isOnInit;
        private TOUMainViewModel _touVM;
        private WeekStructure _selectedWeekStructure;
        private int _countStart;
        public ChargeSeasonViewModel(ChargeCommonViewModel parent, TOUMainViewModel touVM, ObservableCollection<PlanBaseViewModel> planBaseCollection,
                                    bool isSpecial = false, ChargeSeasonAndSpecialDaysData chargeSeasonAndSpecialDaysData = null) : base(touVM)
        {
            // Runs first because both constructor branches below read _weekStructureValues,
            // directly or through SetWeekStructure.
            SetWeekStructureValues(_dataModel.Configuration.GetBillingWeekStartDay());
            _planBaseCollection = planBaseCollection;
            _touVM = touVM;
            _parent = parent;
            _chargeCommonData = parent.GetOriginalChargeConsumptionData();  
            BaseSetList = new ObservableCollection<BestSetViewModel>();
            // Set before the branches below, since InitStepsSelection builds its week structure
            // from WeekStartsAt.
            WeekStartsAt = _dataModel.Configuration.GetBillingWeekStartDay();

            if (chargeSeasonAndSpecialDaysData != null)
            {
                _chargeSeasonAndSpecialDaysData = chargeSeasonAndSpecialDaysData;

                // Existing data. In Steps the stored group data is kept, but the season record is
                // replaced by a new whole-year one. Otherwise the season view model whose
                // PlanRecordData equals the stored record is looked up, and _selectedSeason stays
                // null when none matches.
                if (CalculationMethod == ChargeCalcMethEnum.Steps)
                    InitStepsSelection(_chargeSeasonAndSpecialDaysData.DayAndStepsGroupData);
                else
                    _selectedSeason = planBaseCollection.FirstOrDefault(x => x.PlanRecordData == _chargeSeasonAndSpecialDaysData.SelectdSeasonOrSpecialDay);

                // Brings a stored week structure in line with the options offered for the current
                // week start day.
                SetWeekStructure();
            }
            else
            {
                // New data: the record is built from the parent's charge data and the configured
                // week start.
                _chargeSeasonAndSpecialDaysData = new ChargeSeasonAndSpecialDaysData(_chargeCommonData, touVM.DataModel.Configuration.GetBillingWeekStartDay());  
 
                if (CalculationMethod == ChargeCalcMethEnum.Steps)
                    InitStepsSelection(_chargeSeasonAndSpecialDaysData.DayAndStepsGroupData);
                else
                {
                    // SeasonsVM must not be empty here, because First() throws on an empty
                    // collection. The first offered week structure becomes the default.
                    _selectedSeason = SeasonsVM.First();
                    _chargeSeasonAndSpecialDaysData.WeekStructureValue = (WeekStructure)_weekStructureValues.ToList()[0].Value;
                }

                // In Steps this stores again the record InitStepsSelection just created. In Daily
                // it stores the first season's record.
                _chargeSeasonAndSpecialDaysData.SelectdSeasonOrSpecialDay = _selectedSeason.PlanRecordData;
            }

            // The sets for BaseSetList are built from the group data the record holds at this
            // point, whether it was adopted or newly created.
            IEnumerable<BestSetViewModel> bestSetList = InitGroup(_parent.CalcMethSelected, WeekStartsAt, _dataModel, TouVM, _chargeSeasonAndSpecialDaysData.DayAndStepsGroupData);
            SetTOUList(bestSetList);

            _isSpecial = isSpecial;
            // The row label depends only on isSpecial and is translated by key.
            if (isSpecial)
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SpetcialDay", "Special days") + ":";
            else
                DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Season", "Season") + ":";
        }

        /// <summary>
        /// Steps use one synthetic season. The week structure is reset to one set for the current
        /// week start, and a new season record with a fresh Guid, spanning 1 January to 31
        /// December, carries the given group data. Its view model is built here rather than taken
        /// from SeasonsVM, so later validation finds it outside _planBaseCollection.
        /// </summary>
        internal void InitStepsSelection(BaseGroupData groupData = null)
        {           
            _chargeSeasonAndSpecialDaysData.WeekStructureValue = DayClockAndStepsUtils.SetWeekStructure(WeekStartsAt, 1);

            // Year 4 is a leap year, so the span includes 29 February.
            PlanRecordSeasonData p = new PlanRecordSeasonData(Guid.NewGuid(), new TimePeriodData(new DateTime(4, 1, 1), new DateTime(4, 12, 31)),
                                        (int)DayType.Monday, groupData, "Steps", color: "#00000000");

            _chargeSeasonAndSpecialDaysData.SelectdSeasonOrSpecialDay = p;
            _selectedSeason = new PlanBaseViewModel(_dataModel, p, TouVM, null);
            // Notifies bindings because the week structure was written to the record directly and
            // the calculation method is read from the parent.
            this.RaisePropertyChanged(nameof(SelectedWeekStructure));
            this.RaisePropertyChanged(nameof(CalculationMethod));
        }

        public DayType WeekStartsAt { get; protected set; }

        private IEnumerable<ValueAndDescription> _weekStructureValues;
        /// <summary>
        /// Retrieved values according to the first day selected in configuration 
        /// </summary>
        public IEnumerable<ValueAndDescription> WeekStructureValues
        {
            get { return _weekStructureValues; }
        }

        public WeekStructure SelectedWeekStructure
        {
            get => _chargeSeasonAndSpecialDaysData.WeekStructureValue;          
            set
            {
                _chargeSeasonAndSpecialDaysData.WeekStructureValue = value;
                TouVM.IsConfigurationChanged = true;
                BaseGroupData groupData = null;
                // A new group is built with the set count of the chosen structure, so earlier set
                // values are discarded. Calculation methods other than Daily and Steps leave
                // groupData null, and InitGroup then receives null.
                switch (_parent.CalcMethSelected)
                {
                    case ChargeCalcMethEnum.Daily:
                        groupData = new DailyGroupData(NumOfSetsByWeekStructure(value), TouVM.DataModel.Configuration.GetBillingWeekStartDay());
                        break;

                    case ChargeCalcMethEnum.Steps:
                        groupData = new RageGroupData(NumOfSetsByWeekStructure(value));
                        break;
                }
                IEnumerable<BestSetViewModel> bestSetList = InitGroup(_parent.CalcMethSelected, WeekStartsAt, _dataModel, TouVM, groupData);
             
                // The record's group is replaced only after InitGroup has built the sets from the
                // same group. The setter does not raise its own change notification.
                _chargeSeasonAndSpecialDaysData.DayAndStepsGroupData = groupData;

                SetTOUList(bestSetList);
                this.RaisePropertyChanged(nameof(BaseSetList));
            }
        }

        public ObservableCollection<BestSetViewModel> BaseSetList { get; set;}

        public ObservableCollection<PlanBaseViewModel> SeasonsVM { get => _planBaseCollection; }

        public PlanBaseViewModel SelectedSeason
        {
            get { return _selectedSeason; }
            set
            {
                // A null value is ignored, so the record keeps its last season. The change is
                // still raised so bindings and validation read the property again.
                if (value != null)
                {
                    _selectedSeason = value;
                    _chargeSeasonAndSpecialDaysData.SelectdSeasonOrSpecialDay = _selectedSeason.PlanRecordData;
                    TouVM.IsConfigurationChanged = true;
                }
                this.RaisePropertyChanged(nameof(SelectedSeason));
            }
        }

        /// <summary>
        /// Read from the parent on each access, so it follows the parent's current method rather
        /// than the one at construction.
        /// </summary>
        public ChargeCalcMethEnum CalculationMethod
        { get => _parent.CalcMethSelected; }

        public ChargeSeasonAndSpecialDaysData GetChargeSeasonAndSpecialDaysData()
        {
            return _chargeSeasonAndSpecialDaysData;
        }

        public void UpdateDayGroup(BaseGroupData groupData)
        {
            _chargeSeasonAndSpecialDaysData.DayAndStepsGroupData = groupData;
            // Going through the setter marks the configuration changed and rebuilds BaseSetList
            // for a structure with groupData.DaysSetNumber sets. The setter raises no notification
            // for itself, so the next line raises it.
            this.SelectedWeekStructure = DayClockAndStepsUtils.SetWeekStructure(WeekStartsAt, groupData.DaysSetNumber);
            this.RaisePropertyChanged(nameof(SelectedWeekStructure));            
            this.RaisePropertyChanged(nameof(CalculationMethod));
        }

        public void SetTOUList(IEnumerable<BestSetViewModel> baseSetList)
        {
            // Clears and refills the existing collection instead of replacing it, so views bound
            // to BaseSetList keep the same instance.
            BaseSetList.Clear();
            foreach(BestSetViewModel set in baseSetList)
            {             
                BaseSetList.Add(set);
            }
        }

        /// <summary>
        /// Sunday-start weeks get the Business variants and Monday-start weeks get the plain ones;
        /// every other start day leaves the list empty. For example, a Monday start offers oneSet,
        /// twoSets_WE and threeSets_SatSun.
        /// </summary>
        private void SetWeekStructureValues(DayType weekStartAt)
        {
            List<WeekStructure> selectedValues = new List<WeekStructure>();
            switch (weekStartAt)
            {
                case DayType.Sunday:
                    selectedValues.Add(WeekStructure.oneSet_Business);
                    selectedValues.Add(WeekStructure.twoSets_BusinessWE);
                    selectedValues.Add(WeekStructure.threeSets_BusinessSatSun);
                    break;
                case DayType.Monday:
                    selectedValues.Add(WeekStructure.oneSet);
                    selectedValues.Add(WeekStructure.twoSets_WE);
                    selectedValues.Add(WeekStructure.threeSets_SatSun);
                    break;
                case DayType.Tuesday:
                    break;
                case DayType.Wednesday:
                    break;
                case DayType.Thursday:
                    break;
                case DayType.Friday:
                    break;
                case DayType.Saturday:
                    break;
                default:
                    break;
            }
            _weekStructureValues = EnumHelper.GetValuesAndDescriptions(selectedValues);
        }

        /// <summary>
        /// When the stored structure is not among the offered ones, it is swapped for its
        /// counterpart for the other week start. For example, twoSets_WE saved under a Monday start
        /// becomes twoSets_BusinessWE once the start day is Sunday. The workHoliday and fourSets
        /// values have no counterpart here and stay unchanged.
        /// </summary>
        private void SetWeekStructure()
        {
            if (!_weekStructureValues.Any(x => (WeekStructure)x.Value == _chargeSeasonAndSpecialDaysData.WeekStructureValue))
            {
                switch(_chargeSeasonAndSpecialDaysData.WeekStructureValue)
                {
                    case WeekStructure.workHolidayFridaySat:
                        break;
                    case WeekStructure.holidayWEM_SatSun:
                        break;
                    case WeekStructure.oneSet:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.oneSet_Business;
                        break;
                    case WeekStructure.oneSet_Business:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.oneSet;
                        break;
                    case WeekStructure.twoSets_WE:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.twoSets_BusinessWE;
                        break;
                    case WeekStructure.threeSets_SatSun:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.threeSets_BusinessSatSun;
                        break;
                    case WeekStructure.twoSets_BusinessWE:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.twoSets_WE;
                        break;
                    case WeekStructure.threeSets_BusinessSatSun:
                        _chargeSeasonAndSpecialDaysData.WeekStructureValue = WeekStructure.threeSets_SatSun;
                        break;
                    case WeekStructure.fourSets_BusinessSatSunWorkHoliday:
                        break;
                    case WeekStructure.fourSets_SatSunWorkHoliday:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the error text for a property name, or null when it is valid, and sets IsValid
        /// as a side effect. Each error also adds its translated message to the shared
        /// ChargesErrorList once and removes it when the condition clears, so that list tracks
        /// messages by text, not by row.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                string message = null;
                IsValid = true;

                if (name == "SeasonsVM")
                {
                    // An empty season list is an error only for Daily. It also clears the
                    // selection in both this view model and the record.
                    if (_planBaseCollection.Count == 0 && CalculationMethod == ChargeCalcMethEnum.Daily)
                    {
                        IsValid = false;
                        message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day");
                        _selectedSeason = null;
                        _chargeSeasonAndSpecialDaysData.SelectdSeasonOrSpecialDay = null;
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day")))
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day"));
                    }
                    else
                    {
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day")))
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day"));
                    }
                }
                else if (name == "SelectedSeason")
                {
                    // A missing selection or an empty Daily list reports the list message. The
                    // not-selected message is dropped while the list message stands.
                    if (_selectedSeason == null || (CalculationMethod == ChargeCalcMethEnum.Daily && _planBaseCollection.Count == 0))
                    {
                        IsValid = false;
                        message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day");
                        if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day")))
                            _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day"));

                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some charges")))
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some charges"));
                    }
                    else
                    {
                        // Because this is an else-if chain, a pass that removes the list message
                        // skips the duplicate and membership checks until the next evaluation.
                        if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day")))
                            _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_SeasonsSpecialDays_ErrorMessage", "Season/Special-Day list must have at least one season/special-day"));
                        else if (_parent.SeasonsList.Any(x => x != this && x.SelectedSeason == _selectedSeason))
                        {
                            IsValid = false;
                            message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeTheSameToAnother", "Season can not be the same as another record.");
                            if (!_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeTheSameToAnother", "Season can not be the same as another record.")))
                                _touVM.ChargesErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeTheSameToAnother", "Season can not be the same as another record."));

                            if (_touVM.ChargesErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some charges")))
                                _touVM.ChargesErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some charges"));
                        }
                        else if (!_planBaseCollection.Contains(_selectedSeason))
                        {
                            message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SeasonCannotBeEmpty", "Season/Special day is not selected in some cherges");
                            if (_parent as ChargeConsumptionViewModel != null)
                            {
                                if ((_parent as ChargeConsumptionViewModel).CalcMethSelected == ChargeCalcMethEnum.Steps)
                                    message = String.Empty;
                                else
                                    IsValid = false;
                            }
                        }
                        else
                        {
                            // When this row is valid but errors remain, the parent is asked to
                            // fire its changes so other rows, such as a former duplicate, can be
                            // checked again.
                            if (_touVM.ChargesErrorList.Count > 0) _parent.FireChanges();
                        }
                    }
                }
                return message;
            }
        }  
        
        public void FireChanges()
        {
            // Raises SelectedSeason only when the last validation failed, which makes bindings
            // query the indexer again.
            if (!IsValid)
                RaisePropertyChanged(nameof(this.SelectedSeason));
        }

        public override bool HasInvalidValues()
        {
            // Any stops at the first invalid set, so the base check runs only when every set is
            // valid.
            return BaseSetList.Any(set => set.HasInvalidValues()) || base.HasInvalidValues();
        }
    }
}
