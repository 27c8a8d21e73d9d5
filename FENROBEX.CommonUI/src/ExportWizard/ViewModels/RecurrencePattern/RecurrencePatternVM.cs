/*
 * Defines the base for the wizard's recurrence choices and the weekly pattern. RecurrencePatternVM
 * inherits Prism's NotificationObject for RaisePropertyChanged and requires every pattern to
 * implement IsValid. WeeklyRecurrencePatternVM keeps one flag per weekday, Sunday alone by
 * default, or only the given date's weekday when built from a PQZDateTime. Its IsValid also
 * publishes a message through ValidationErrorMessage, so the view can show why validation failed.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.Translator;
using FENROBEX.CommonUI.ExportWizard.Enums;
using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern
{
    public abstract class RecurrencePatternVM : NotificationObject
    {
        public abstract bool IsValid();

      
    }

    /// <summary>
    /// The weekday flags and WeekReccurrence are auto-properties without notifications, so values
    /// set in code after binding do not reach the view.
    /// </summary>
    public class WeeklyRecurrencePatternVM : RecurrencePatternVM
    {
        #region Public properties

        public short WeekReccurrence { get; set; }
        public bool IsSundayChecked { get; set; }
        public bool IsMondayChecked { get; set; }
        public bool IsTuesdayChecked { get; set; }
        public bool IsWednesdayChecked { get; set; }
        public bool IsThursdayChecked { get; set; }
        public bool IsFridayChecked { get; set; }
        public bool IsSaturdayChecked { get; set; }
        public string ValidationErrorMessage { get; set; }

        #endregion

        #region CTOR

        public WeeklyRecurrencePatternVM()
        {
            InitData();
        }

        public WeeklyRecurrencePatternVM(PQZDateTime specTime)
        {
            InitData();
            SetWeekDaySpecific(specTime.DayOfWeek);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds a new list on every call, in order from Sunday to Saturday; it is empty, never
        /// null, when no flag is set.
        /// </summary>
        public List<DayOfWeek> GetWeekDaysChecked()
        {
            List<DayOfWeek> daysChecked = new List<DayOfWeek>();
            if (IsSundayChecked)
            {
                daysChecked.Add(DayOfWeek.Sunday);
            }
            if (IsMondayChecked)
            {
                daysChecked.Add(DayOfWeek.Monday);
            }
            if (IsTuesdayChecked)
            {
                daysChecked.Add(DayOfWeek.Tuesday);
            }
            if (IsWednesdayChecked)
            {
                daysChecked.Add(DayOfWeek.Wednesday);
            }
            if (IsThursdayChecked)
            {
                daysChecked.Add(DayOfWeek.Thursday);
            }
            if (IsFridayChecked)
            {
                daysChecked.Add(DayOfWeek.Friday);
            }
            if (IsSaturdayChecked)
            {
                daysChecked.Add(DayOfWeek.Saturday);
            }

            return daysChecked;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Interval 1 with only Sunday checked.
        /// </summary>
        private void InitData()
        {
            WeekReccurrence = 1;
            IsSundayChecked = true;
            IsMondayChecked = false;
            IsTuesdayChecked = false;
            IsWednesdayChecked = false;
            IsThursdayChecked = false;
            IsFridayChecked = false;
            IsSaturdayChecked = false;
        }

        /// <summary>
        /// Clears every flag first so that only the requested weekday ends up checked.
        /// </summary>
        private void SetWeekDaySpecific(DayOfWeek dayOfWeek)
        {
            IsSundayChecked = false;
            IsMondayChecked = false;
            IsTuesdayChecked = false;
            IsWednesdayChecked = false;
            IsThursdayChecked = false;
            IsFridayChecked = false;
            IsSaturdayChecked = false;

            switch (dayOfWeek)
            {
                case DayOfWeek.Friday:
                    IsFridayChecked = true;
                    break;
                case DayOfWeek.Monday:
                    IsMondayChecked = true;
                    break;
                case DayOfWeek.Saturday:
                    IsSaturdayChecked = true;
                    break;
                case DayOfWeek.Sunday:
                    IsSundayChecked = true;
                    break;
                case DayOfWeek.Thursday:
                    IsThursdayChecked = true;
                    break;
                case DayOfWeek.Tuesday:
                    IsTuesdayChecked = true;
                    break;
                case DayOfWeek.Wednesday:
                    IsWednesdayChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Needs at least one checked day; WeekReccurrence is not checked. On success the message
        /// is set to "" and notified, which clears a message left by an earlier failed check.
        /// </summary>
        public override bool IsValid()
        {
            List<DayOfWeek> daysChecked = GetWeekDaysChecked();
            if (daysChecked == null || daysChecked.Count == 0)
            {
                this.ValidationErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_AtLeastOneDayShouldBeSelected", "At least one day should be selected");
                this.RaisePropertyChanged("ValidationErrorMessage");
                return false;
            }

            this.ValidationErrorMessage = "";
            this.RaisePropertyChanged("ValidationErrorMessage");

            return true;
        }

        #endregion
    }
}
