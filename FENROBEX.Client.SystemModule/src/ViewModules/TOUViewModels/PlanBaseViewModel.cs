/*
 * Edits one season or special-day record of a TOU plan, where each end of its date range is given
 * either as a day and month or as a weekday occurrence within a month. Each date-related setter
 * ends in SaveDate (the day setters only when the value changes). SaveDate rebuilds StartDate and
 * EndDate on the shared PlanRecordSeasonData, raises the configuration-changed flag on
 * TOUMainViewModel and asks the parent list to recheck overlaps. The string indexer supplies
 * per-property validation: it checks the name against records of the same kind and scans day by
 * day, over twenty years, for dates inside a sibling record's range. Overlap messages are added to
 * or removed from the season or special-day error list held by TOUMainViewModel, so all sibling
 * view models share that list.
 */
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Utils.TOU;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace  FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class PlanBaseViewModel : ViewModelBase

    {
        #region members

        /// <summary>
        /// Supplies the configuration's effective start date and the combined SeasonsAndSpecialDays
        /// collection used by the name checks.
        /// </summary>
        private DataModel _DataModel;
        /// <summary>
        /// Record being edited; setters write into it directly, so changes show in every other
        /// holder of the same instance.
        /// </summary>
        private PlanRecordSeasonData _planRecordData;
        /// <summary>
        /// Owner of the configuration-changed flag, the shared season and special-day error lists,
        /// and the sibling list view models compared in overlap checks.
        /// </summary>
        private TOUMainViewModel _touMain;
        /// <summary>
        /// May be null; SaveDate then skips the parent's overlap recheck.
        /// </summary>
        private PlanBaseListViewModel _parent;
        /// <summary>
        /// Number of consecutive years the overlap scan covers; siblings' weekday-based dates are
        /// recomputed for each scanned year, so a single year would not show every clash.
        /// </summary>
        private const int NUM_YEAR_OVERLAP_CHECK = 20;

        /// <summary>
        /// Day and month of the ByDay form live here rather than on the record; SaveDate folds them
        /// into the record's StartDate and EndDate.
        /// </summary>
        private int _StartDay = 1;
        private int _EndDay = 31;
        private int _StartMonth = 1;
        private int _EndMonth = 12;

        
        /// <summary>
        /// Name as loaded in edit mode; stays null for a new record, so any non-null name typed
        /// there marks the configuration changed.
        /// </summary>
        private string _savedName;
        /// <summary>
        /// Selects which sibling list, error list and name pool this record is compared against.
        /// </summary>
        private bool _isSpecialDay;
        private bool _isOnLoadSeasonPage = true;
        #endregion

        #region interface methods
        /// <summary>
        /// The start day and month are read before the new-record defaults are applied, and those
        /// defaults touch only the weekday form, so the ByDay fields mirror the record's existing
        /// dates. The defaults are written to the record directly, not through the properties, so
        /// no SaveDate runs and the change flag stays as it is. A new record gets ByDay on both
        /// ends, with First and Last preset as the weekday appearances.
        /// </summary>
        public PlanBaseViewModel(DataModel dataModel, PlanRecordSeasonData planRecordData, TOUMainViewModel touMain, PlanBaseListViewModel parent, bool isEditMode = false
                                , bool isSpecialDay = false)
        {
            _touMain = touMain;
            _parent = parent;
            _DataModel = dataModel;
            _planRecordData = planRecordData;
            _isSpecialDay = isSpecialDay;
            _StartDay = _planRecordData.StartDate.Day;
            _StartMonth = _planRecordData.StartDate.Month;

            if (!isEditMode)
            {
                _planRecordData.SelectedWeekStartDay = DaysOfWeek.UnKnown;
                _planRecordData.SelectedStartMonthName = MonthNames.January;
                _planRecordData.StartDateType = DateTypeEnum.ByDay;
                _planRecordData.StartDayAppearance = DayAppearance.First;

                _planRecordData.SelectedWeekEndDay = DaysOfWeek.UnKnown;
                _planRecordData.SelectedEndMonthName = MonthNames.January;
                _planRecordData.EndDateType = DateTypeEnum.ByDay;
               _planRecordData.EndDayAppearance = DayAppearance.Last;
            }
            else 
            {
                _savedName = planRecordData.Name;
            }

            _EndDay = _planRecordData.EndDate.Day;
            _EndMonth = _planRecordData.EndDate.Month;
        }

        public PlanRecordSeasonData PlanRecordData
        {
            get { return _planRecordData; }
            set { _planRecordData = value; }
        }

        public string Name
        {
            get { return _planRecordData.Name; }
            set
            {
                {
                    _planRecordData.Name = value;
                    // A name that differs from the saved one sets the change flag; restoring the
                    // saved name leaves the flag as it is, so earlier changes stay tracked.
                    if (value != _savedName)
                        _touMain.IsConfigurationChanged = true;
                }
            }
        }
        public int StartDay
        {
            get { return _StartDay; }
            set
            {
                // Equal values are ignored, so re-entering the same day neither flags a change nor
                // triggers the overlap recheck.
                if (_StartDay != value)
                {
                    _StartDay = value;
                    SaveDate();
                }
            }
        }

        public int EndDay
        {
            get { return _EndDay; }
            set
            {
                if (_EndDay != value)
                {
                    _EndDay = value;
                    SaveDate();
                }
            }
        }

        public int StartMonth
        {
            get { return _StartMonth; }
            set 
            { 
                // No equality check here, so picking the same month again still rebuilds the dates
                // and sets the change flag.
                _StartMonth = value;
                SaveDate();
            }
        }

        public int EndMonth
        {
            get { return _EndMonth; }
            set 
            { 
                _EndMonth = value; 
                SaveDate();
            }
        }


        public DaysOfWeek SelectedWeekStartDay
        {
            get { return _planRecordData.SelectedWeekStartDay; }
            set 
            {
                // Weekday-form inputs are stored on the record itself; SaveDate reads them back
                // through these properties.
                _planRecordData.SelectedWeekStartDay = value;
                SaveDate();
            }
        }

        public DaysOfWeek SelectedWeekEndDay
        {
            get { return _planRecordData.SelectedWeekEndDay; }
            set
            {
                _planRecordData.SelectedWeekEndDay = value;
                SaveDate();
            }
        }

        public MonthNames SelectedStartMonthName
        {
            get { return _planRecordData.SelectedStartMonthName; }
            set { 
                _planRecordData.SelectedStartMonthName = value;
                SaveDate();
            }
        }

        public MonthNames SelectedEndMonthName
        {
            get { return _planRecordData.SelectedEndMonthName; }
            set 
            { 
                _planRecordData.SelectedEndMonthName = value;
                SaveDate();
            }
        }

        /// <summary>
        /// Raises both ends' fields of the form just chosen so their indexer validation reruns,
        /// then rebuilds the dates, because the type decides which inputs feed StartDate.
        /// </summary>
        public DateTypeEnum StartDateType
        {
            get { return _planRecordData.StartDateType; }
            set
            {
                _planRecordData.StartDateType = value;
                if (value == DateTypeEnum.ByDay)
                {
                    RaisePropertyChanged("StartDay", "StartMonth");
                    RaisePropertyChanged("EndDay", "EndMonth");
                }
                else if (value == DateTypeEnum.ByWeekday)
                {
                    RaisePropertyChanged("StartDayAppearance", "SelectedWeekStartDay", "SelectedStartMonthName");
                    RaisePropertyChanged("EndDayAppearance", "SelectedWeekEndDay", "SelectedEndMonthName");
                }
                SaveDate();
            }
        }

        /// <summary>
        /// Mirrors StartDateType; both ends' field groups are refreshed because an overlap depends
        /// on the whole range, not one end.
        /// </summary>
        public DateTypeEnum EndDateType
        {
            get { return _planRecordData.EndDateType; }
            set
            {
                _planRecordData.EndDateType = value;
                if (value == DateTypeEnum.ByDay)
                {
                    RaisePropertyChanged("StartDay", "StartMonth");
                    RaisePropertyChanged("EndDay", "EndMonth");
                }
                else if (value == DateTypeEnum.ByWeekday)
                {
                    RaisePropertyChanged("StartDayAppearance", "SelectedWeekStartDay", "SelectedStartMonthName");
                    RaisePropertyChanged("EndDayAppearance", "SelectedWeekEndDay", "SelectedEndMonthName");
                }
                SaveDate();
            }
        }
       
        public DayAppearance StartDayAppearance
        {
            get { return _planRecordData.StartDayAppearance; }
            set 
            { 
                _planRecordData.StartDayAppearance = value;
                SaveDate();
            }
        }

        public DayAppearance EndDayAppearance
        {
            get { return _planRecordData.EndDayAppearance; }
            set 
            { 
                _planRecordData.EndDayAppearance = value;
                SaveDate();
            }
        }

        /// <summary>
        /// Last overlap message set by OverLapCheck, or null when its latest run found no overlap.
        /// </summary>
        public string DateOverLapErrorMessage{ get; set;}

        public string GetIDAsString
        {
            get { return this.ID.ToString(); }
        }

        public Guid ID
        {
            get { return _planRecordData.ID; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Rebuilds the record's dates from whichever form each end uses. An impossible ByDay date
        /// such as 31 April makes the DateTime constructor throw; the exception is logged and the
        /// record's dates, the change flag and the overlap recheck are all left untouched.
        /// </summary>
        private void SaveDate()
        {
            try
            {
                DateTime StartDate = new DateTime();
                DateTime LowlimitDate = _DataModel.DataContainer.ConfigurationCollection.EffectiveStartDate;
                if (StartDateType == DateTypeEnum.ByDay)
                {
                    // Year 4 is a leap year, so 29 February can be stored as a ByDay date.
                    StartDate = new DateTime(4, this._StartMonth, this._StartDay);
                }
                else
                {
                    // A weekday start is resolved in the year of the configuration's effective
                    // start date.
                    StartDate = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(LowlimitDate.Year, StartDayAppearance, SelectedWeekStartDay, SelectedStartMonthName);
                }

                DateTime EndDate = new DateTime();
                DateTime HighlimitDate = _DataModel.DataContainer.ConfigurationCollection.EffectiveEndDate;
                if (EndDateType == DateTypeEnum.ByDay)
                {
                    EndDate = new DateTime(4, this._EndMonth, this._EndDay);
                }
                else
                {
                    // A weekday end is resolved in the current year instead.
                    EndDate = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(DateTime.Now.Year, EndDayAppearance, SelectedWeekEndDay, SelectedEndMonthName);
                }

                _planRecordData.StartDate = StartDate;
                _planRecordData.EndDate = EndDate;
                // Set on every successful rebuild, even when the new dates equal the previous
                // ones.
                _touMain.IsConfigurationChanged = true;

                // we save StartDate and EndDate here and also need to check if there overlaps
                if (this._parent != null)
                {
                    _parent.CheckSeasonsOverlaps(ID);
                }
            }
            catch (Exception e)
            {
                // Logged without rethrowing, so a failed rebuild leaves the UI running with the
                // old dates.
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Event handler that re-raises the four ByDay properties, so bound controls query the
        /// indexer again and pick up a changed overlap state.
        /// </summary>
        public void OnErrorChanged(Object sender, EventArgs e)
        {
            RaisePropertyChanged("StartDay");
            RaisePropertyChanged("EndDay");
            RaisePropertyChanged("StartMonth");
            RaisePropertyChanged("EndMonth");
        }

        #endregion

        #region Validation
        /// <summary>
        /// Validation lookup per property name; names without a case return null. Start and end are
        /// built first for every call: the ByDay form in the current year, replaced by the weekday
        /// form where that type is active.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                string result = null;
                int year = DateTime.Now.Year;
                DateTime start = DateTimeManipulations.GetDateAccordinLeapYear(year, StartMonth, StartDay, true);
                DateTime end = DateTimeManipulations.GetDateAccordinLeapYear(year,EndMonth, EndDay,false);

                if (StartDateType == DateTypeEnum.ByWeekday)
                {
                    start = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(year, StartDayAppearance, SelectedWeekStartDay, SelectedStartMonthName);
                    
                }
                if (EndDateType == DateTypeEnum.ByWeekday)
                {
                    end = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(year, EndDayAppearance, SelectedWeekEndDay, SelectedEndMonthName);
                }
                end.AddDays(1);
                switch (name)
                {
                    // An empty name reports an error and skips the duplicate scan. A duplicate
                    // counts only between records of the same kind with different IDs, so a season
                    // and a special day may share a name.
                    case "Name":
                        if (string.IsNullOrEmpty(this._planRecordData.Name))
                        {
                            result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty",
                            "Name can not be empty");
                        }

                        foreach (var item in _DataModel.SeasonsAndSpecialDays)
                        {
                            if (!string.IsNullOrEmpty(this._planRecordData.Name))
                            {
                                if (item.Name == this._planRecordData.Name)
                                {
                                    if (item.ID != this._planRecordData.ID)
                                    {
                                        if (_isSpecialDay == false && item.IsSpecialDay == false)
                                        {
                                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother",
                                            "Name can not be the same as another record.");
                                        }
                                        else if (_isSpecialDay == true && item.IsSpecialDay == true)
                                        {
                                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother",
                                            "Name can not be the same as another record.");
                                        }
                                    }

                                }
                            }
                        }
                        break;
                    // Each date field validates only while its form is active. After the check,
                    // the other form's fields for the same end are raised; their own case sees the
                    // inactive type and returns without raising back, so the notifications do not
                    // loop.
                    case "StartDay":
                    case "StartMonth":
                        if (StartDateType == DateTypeEnum.ByDay)
                        {
                            OverLapCheck(start, end, true, out result);
                            RaisePropertyChanged("StartDayAppearance", "SelectedWeekStartDay", "SelectedStartMonthName");
                        }
                        break;
                    case "EndDay":
                    case "EndMonth":
                        if (EndDateType == DateTypeEnum.ByDay)
                        {
                            OverLapCheck(start, end, true, out result);
                            RaisePropertyChanged("EndDayAppearance", "SelectedWeekEndDay", "SelectedEndMonthName");
                        }
                        break;
                    // Weekday counterpart of the ByDay cases: runs the same full-range overlap
                    // check, then refreshes the ByDay fields of the same end.
                    case "StartDayAppearance":
                    case "SelectedWeekStartDay":
                    case "SelectedStartMonthName":
                        if (StartDateType == DateTypeEnum.ByWeekday)
                        {
                            OverLapCheck(start, end, true, out result);
                            RaisePropertyChanged("StartDay", "StartMonth");
                        }
                        break;
                    case "EndDayAppearance":
                    case "SelectedWeekEndDay":
                    case "SelectedEndMonthName":
                        if (EndDateType == DateTypeEnum.ByWeekday)
                        {
                            OverLapCheck(start, end, true, out result);
                            RaisePropertyChanged("EndDay", "EndMonth");
                        }
                        break;

                }
                return result;
            }
        }

        /// <summary>
        /// Validation logic  , check for overlapsation between two seasons
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="chackValidationCheck"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool OverLapCheck(DateTime start, DateTime end, bool chackValidationCheck, out string result)
        {
            // Returns true at the first overlapped date and sets result to the overlap message;
            // otherwise result stays null.
            bool isError = false;
            result = null;

            // A range that wraps past year end gets its end moved a year on so the day walk runs
            // forward: 1 November to 31 January becomes 1 Nov Y through 31 Jan Y+1.
            if (end < start)
            {
                end = end.AddYears(1);
            }
            // The same range is walked once per year, shifted a year each time, because each
            // sibling's dates are rebuilt in the year of the date being tested and weekday-based
            // ones land on different days. The scan stops at the first hit.
            for (int i = 0; i < NUM_YEAR_OVERLAP_CHECK; i++)
            {
                for (DateTime date = start; date <= end; date = date.AddDays(1))
                {
                    if (IsDateOverlappedInAnotherSeason(date))
                    {
               
                        // The returned and stored message is the season text for both kinds; the
                        // special-day text goes only into the special-day error list.
                        result = DateOverLapErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DatesOverlapped",
                                       "Date is overlapped with another season");
                        
                        // Each message enters the shared list at most once, whichever record finds
                        // the overlap first.
                        if (_isSpecialDay == false && !_touMain.SeasonErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DatesOverlapped",
                                       "Date is overlapped with another season")))
                                       {
                                            _touMain.SeasonErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DatesOverlapped",
                                                       "Date is overlapped with another season"));
                                       }
                        if (_isSpecialDay == true && !_touMain.SpecialDaysErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysDatesOverlapped",
                                       "Date is overlapped with another Special day")))
                                       {
                                            _touMain.SpecialDaysErrorList.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysDatesOverlapped",
                                                       "Date is overlapped with another Special day"));
                                       }

                        isError = true;
                        break;
                    }
                }
                if (isError) break;
                start = start.AddYears(1);
                end = end.AddYears(1);
            }

            // Only indexer calls (chackValidationCheck true) remove the message from the shared
            // list when this record is clear. HasInvalidValues passes false, so its checks can add
            // the message but never remove it.
            if (!isError & chackValidationCheck)
            {
                if (_isSpecialDay == false && _touMain.SeasonErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DatesOverlapped",
                                       "Date is overlapped with another season")))
                {
                    _touMain.SeasonErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DatesOverlapped",
                                       "Date is overlapped with another season"));
                }
                if (_isSpecialDay == true && _touMain.SpecialDaysErrorList.Contains(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysDatesOverlapped",
                                       "Date is overlapped with another Special day")))
                {
                    _touMain.SpecialDaysErrorList.Remove(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_SpecialDaysDatesOverlapped",
                                       "Date is overlapped with another Special day"));
                }
            }

            // Clears the stored message whenever no overlap was found, then notifies so a bound
            // message display refreshes.
            if (string.IsNullOrEmpty(result)){
                DateOverLapErrorMessage = null;
            }
            RaisePropertyChanged("DateOverLapErrorMessage");
            return isError;
        }

        /// <summary>
        /// Collects ID-to-name pairs of records of the same kind and lets BillingErrorMessagesUtils
        /// judge this record's name against them, passing the matching shared error list. Indexing
        /// the dictionary overwrites, so a repeated ID keeps its last name.
        /// </summary>
        private bool IsSeasonsNameValid()
        {
            Dictionary<Guid, string> dic = new Dictionary<Guid, string>();
            foreach (var item in _DataModel.SeasonsAndSpecialDays)
            {
                if (_isSpecialDay == false && item.IsSpecialDay == false || _isSpecialDay == true && item.IsSpecialDay == true)
                {
                    dic[item.ID] = item.Name;
                }
            }

            if (!_isSpecialDay)
            {
                return BillingErrorMessagesUtils.AreCollectionNamesValid(_planRecordData.ID, this._planRecordData.Name, dic, this._touMain.SeasonErrorList);
            }

            return BillingErrorMessagesUtils.AreCollectionNamesValid(_planRecordData.ID, this._planRecordData.Name, dic, this._touMain.SpecialDaysErrorList);
        }

        /// <summary>
        /// Tests one date against every other record of the same kind. Each sibling's range is
        /// rebuilt in the date's year, so weekday-based siblings move from year to year. Any
        /// exception is logged and the date then counts as not overlapped.
        /// </summary>
        private bool IsDateOverlappedInAnotherSeason(DateTime date)
        {
            try
            {
                List<PlanBaseViewModel> _listVM;

                if (_isSpecialDay)
                {
                    _listVM = _touMain.SpecialDaysListVM.PlanBaseList.ToList<PlanBaseViewModel>();
                }
                else
                {
                    _listVM = _touMain.SeasonListVM.PlanBaseList.ToList<PlanBaseViewModel>();
                }

                foreach (PlanBaseViewModel item in _listVM)
                {
                    // Reference comparison: only this instance is skipped, not other view models
                    // wrapping a record with the same ID.
                    if (item != this)
                    {
                        DateTime curStart = DateTimeManipulations.GetDateAccordinLeapYear(date.Year, item.StartMonth, item.StartDay, true);
                        DateTime curEnd = DateTimeManipulations.GetDateAccordinLeapYear(date.Year,item.EndMonth, item.EndDay,false);
                        if (item.StartDateType == DateTypeEnum.ByWeekday)
                        {
                            curStart = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(date.Year,item.StartDayAppearance, item.SelectedWeekStartDay, item.SelectedStartMonthName);
                        }
                        if (item.EndDateType == DateTypeEnum.ByWeekday)
                        {
                            curEnd = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(date.Year, item.EndDayAppearance, item.SelectedWeekEndDay, item.SelectedEndMonthName);
                        }
                        
                        // A wrapping sibling range gets its end moved a year on, and the date is
                        // also tried one year later so the range's early-year part is caught.
                        // Example: sibling 1 Nov to 31 Jan, date 15 Jan Y; 15 Jan Y+1 lies within
                        // 1 Nov Y to 31 Jan Y+1, so it overlaps.
                        if (curEnd < curStart)
                        {
                            curEnd = curEnd.AddYears(1);
                            if (DateTimeManipulations.IsTimeBetweenPeriodDateTime(date.AddYears(1), curStart, curEnd))
                                return true;
                        }
                        else if (curEnd == curStart)
                        {
                            // A sibling that starts and ends on the same date is widened by one
                            // day before the range test.
                            curEnd = curEnd.AddDays(1);
                        }
                        if (DateTimeManipulations.IsTimeBetweenPeriodDateTime(date, curStart, curEnd))
                            return true;  
                        // Also tries the date one year later against the sibling's range shifted
                        // by the same year.
                        if (date.Year >= curStart.Year && DateTimeManipulations.IsTimeBetweenPeriodDateTime(date.AddYears(1), curStart.AddYears(1), curEnd.AddYears(1)))
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }

            return false;
        }

        //--------------------------------------------------------------------------------------------
        public override bool HasInvalidValues()
        {
            // Raises change notifications for the base class's checked properties so the UI
            // re-reads their errors, then reports whether the dates overlap a sibling or the name
            // is rejected.
            foreach (string prop in GetPropertiesToCheck())
            {
                RaisePropertyChanged(prop);
            }
            // Short-circuits: once an overlap is found, the name check and its update of the error
            // list do not run.
            return seosonOverLappedValidation() || !IsSeasonsNameValid();
        }

        /// <summary>
        /// Builds start and end the same way as the indexer, then runs the overlap scan without
        /// pruning the shared error list.
        /// </summary>
        private bool seosonOverLappedValidation()
        {
            int year = DateTime.Now.Year;
            DateTime start = DateTimeManipulations.GetDateAccordinLeapYear(year, StartMonth, StartDay, true);
            DateTime end = DateTimeManipulations.GetDateAccordinLeapYear(year, EndMonth, EndDay, false);
            string result = null;

            if (StartDateType == DateTypeEnum.ByWeekday)
            {
                start = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(year, StartDayAppearance, SelectedWeekStartDay, SelectedStartMonthName);
            }
            if (EndDateType == DateTypeEnum.ByWeekday)
            {
                end = DateTimeManipulations.GetDateOfDayOfWeekOfMonth(year, EndDayAppearance, SelectedWeekEndDay, SelectedEndMonthName);
            }
            if (OverLapCheck(start, end, false, out result))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Raises only the fields of each end's active form, so only those rerun validation in the
        /// indexer.
        /// </summary>
        public void FireChanges()
        {
            if (StartDateType == DateTypeEnum.ByDay){
                RaisePropertyChanged("StartDay", "StartMonth");
            }
            else if (StartDateType == DateTypeEnum.ByWeekday){
                RaisePropertyChanged("StartDayAppearance", "SelectedWeekStartDay", "SelectedStartMonthName");
            }

            if (EndDateType == DateTypeEnum.ByDay){
                RaisePropertyChanged("EndDay", "EndMonth");
            }
            else if (EndDateType == DateTypeEnum.ByWeekday){
                RaisePropertyChanged("EndDayAppearance", "SelectedWeekEndDay", "SelectedEndMonthName");
            }
        }
         #endregion

    }

}
