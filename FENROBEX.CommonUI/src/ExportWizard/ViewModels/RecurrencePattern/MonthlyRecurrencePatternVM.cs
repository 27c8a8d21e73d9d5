/*
 * Holds the monthly recurrence choice: either a fixed day of the month, picked from 1 to 28, or an
 * nth weekday of the month, picked from enum lists. The month interval is free text; its
 * IDataErrorInfo check never returns an error for bad input and instead rewrites the text by
 * stripping non-digits and clamping to 1..256. IsValid checks the interval text only when the type
 * is SpecificDateRecurrence. The constructor that takes a PQZDateTime presets a specific-date
 * pattern on that date's day.
 */
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.RecurrencePattern;
using TelroLor;
using System.Text.RegularExpressions;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern
{
    public class MonthlyRecurrencePatternVM : RecurrencePatternVM, IDataErrorInfo
    {
        #region Constants
        readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_MandatoryField", "Mandatory field");
        /// <summary>
        /// Days offered in the day picker run from 1 to this value, so the chosen day exists in
        /// every month.
        /// </summary>
        const int DAYS_ALLOWED_IN_MONTH = 28;
        private const short MONTH_RECCURRENCE_MIN_LIMIT = 1;
        /// <summary>
        /// Highest month interval accepted; typed values above it are rewritten to 256.
        /// </summary>
        private const short MONTH_RECCURRENCE_MAX_LIMIT = 256;
        /// <summary>
        /// Keeps only digits and line breaks, so signs and decimal points are removed from the
        /// interval text.
        /// </summary>
        private const string MATCH_NOT_DIGIT = @"[^0-9" + "\r\n]";
        #endregion

        #region Fields
        MonthlyRecurrenceTypes _monthlyRecurrenceType;
        #endregion

        #region CTOR

        public MonthlyRecurrencePatternVM(MonthlyRecurrenceTypes monthlyRecurrenceType)
        {
            InitData(monthlyRecurrenceType);
        }

        /// <summary>
        /// The day is capped at 28; for example a date on the 31st selects day 28.
        /// </summary>
        public MonthlyRecurrencePatternVM(MonthlyRecurrenceTypes monthlyRecurrenceType, PQZDateTime specTime)
        {
            InitData(monthlyRecurrenceType);
            SetSpecificDayInMonth(specTime.Day);
        }
        #endregion

        #region Public properties

        public MonthlyRecurrenceTypes MonthlyRecurrenceType
        {
            get
            {
                return _monthlyRecurrenceType;
            }
            set
            {
                _monthlyRecurrenceType = value;
            }
        }

        /// <summary>
        /// Filled once by InitData with 1..28.
        /// </summary>
        public List<byte> DaysInMothRecurrence { get; set; }

        public byte SelectedDayInMonth { get; set; }

        /// <summary>
        /// Interval in months as typed text; cleaned up by ValidateMonthReccurrenceTB and parsed by
        /// IsValid.
        /// </summary>
        public string MonthReccurrence { get; set; }

        public IEnumerable<ValueAndDescription> WeekNumsInMonth
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<WeeksNumInMonth>();
            }
        }

        public WeeksNumInMonth DayNumberOfOccurrenceInMonth { get; set; }

        public IEnumerable<ValueAndDescription> DaysInWeek
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<WeekDaysNames>();
            }
        }

        public WeekDaysNames SelectedDayInWeek { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Resets every choice to its default: day 13, every 1 month, first Monday. These
        /// auto-properties raise no notifications, so changes made after binding do not reach the
        /// view.
        /// </summary>
        private void InitData(MonthlyRecurrenceTypes monthlyRecurrenceType = FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.RecurrencePattern.MonthlyRecurrenceTypes.SpecificDateRecurrence)
        {
            DaysInMothRecurrence = new List<byte>();
            for (int i = 0; i < DAYS_ALLOWED_IN_MONTH; i++)
            {
                DaysInMothRecurrence.Add((byte)(i + 1));
            }

            MonthlyRecurrenceType = monthlyRecurrenceType;
            SelectedDayInMonth = 13;
            MonthReccurrence = "1";
            DayNumberOfOccurrenceInMonth = WeeksNumInMonth.First;
            SelectedDayInWeek = WeekDaysNames.Monday;
        }

        private void SetSpecificDayInMonth(int day)
        {
            if (day > DAYS_ALLOWED_IN_MONTH)
            {
                day = DAYS_ALLOWED_IN_MONTH;
            }
            MonthlyRecurrenceType = FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.RecurrencePattern.MonthlyRecurrenceTypes.SpecificDateRecurrence;
            SelectedDayInMonth = (byte)day;
        }

        #endregion

        #region IDataErrorInfo
        string IDataErrorInfo.Error
        {
            get
            {
                // This property isn’t supported.
                //   The IDataErrorInfo documentation says that if we 
                //   don’t want to support this property we should 
                //   just return null.
                return null;
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetMonthReccurrenceValidationError(propertyName);
            }
        }

        /// <summary>
        /// Only "MonthReccurrence" is checked; every other property name returns null.
        /// </summary>
        string GetMonthReccurrenceValidationError(string propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            if (propertyName == "MonthReccurrence")
            {
                error = ValidateMonthReccurrenceTB();
            }

            return error;
        }

        /// <summary>
        /// Returns MANDATORY_FIELD only for empty text; every other path returns null and corrects
        /// the text in place. "1a2" becomes "12", "0" becomes "1" and "300" becomes "256". "99999"
        /// contains only digits but overflows short, so TryParse fails and the text is kept as it
        /// is, which IsValid then rejects.
        /// </summary>
        private string ValidateMonthReccurrenceTB()
        {   
            if (string.IsNullOrEmpty(this.MonthReccurrence))
            {
                return MANDATORY_FIELD;
            }
            Regex regEx = new Regex(MATCH_NOT_DIGIT);
            string filtered = regEx.Replace(this.MonthReccurrence, "");
            // Each rewrite returns right away, so the corrected text is checked again only on the
            // next validation query.
            if (!filtered.Equals(this.MonthReccurrence))
            {
                this.MonthReccurrence = filtered;
                RaisePropertyChanged("MonthReccurrence");
                return null;
            }
            
          
            short num;
            if (!short.TryParse(MonthReccurrence, out num))
            {
                return null;
            }
            if (num < MONTH_RECCURRENCE_MIN_LIMIT)
            {
                this.MonthReccurrence = MONTH_RECCURRENCE_MIN_LIMIT.ToString();
                RaisePropertyChanged("MonthReccurrence");
                return null;
            }
            if (num > MONTH_RECCURRENCE_MAX_LIMIT)
            {
                this.MonthReccurrence = MONTH_RECCURRENCE_MAX_LIMIT.ToString();
                RaisePropertyChanged("MonthReccurrence");
                return null;
            }

            return null;
        }

        // The properties that we'll validate.
        static readonly string[] PropertiesToValidate = 
        { 
            "MonthReccurrence"
        };
        #endregion

        /// <summary>
        /// For SpecificDateRecurrence the interval text must parse as a short between 1 and 256;
        /// any other recurrence type is always valid, whatever the interval text holds.
        /// </summary>
        public override bool IsValid()
        {
            short numberOfMonthReccurrence = 1;
            if (MonthlyRecurrenceType == MonthlyRecurrenceTypes.SpecificDateRecurrence &&
               !short.TryParse(MonthReccurrence, out numberOfMonthReccurrence))
            {
                return false;
            }
            if (MonthlyRecurrenceType == MonthlyRecurrenceTypes.SpecificDateRecurrence)
            {

                if (string.IsNullOrEmpty(MonthReccurrence) ||
                    numberOfMonthReccurrence < MONTH_RECCURRENCE_MIN_LIMIT ||
                    numberOfMonthReccurrence > MONTH_RECCURRENCE_MAX_LIMIT)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
