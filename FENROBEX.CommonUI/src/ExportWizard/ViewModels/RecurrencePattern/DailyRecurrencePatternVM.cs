/*
 * Holds the daily recurrence choice: either every weekday or every N days, where N is kept as text
 * in DayReccurrence and starts as "1". The week-start flag is set once at construction from the
 * localization setting, and the current thread culture decides it when that setting follows the
 * OS. When the binding asks IDataErrorInfo about DayReccurrence, the text is stripped of
 * non-digits and clamped to 1..365. The corrected value is written back and a change notice is
 * raised instead of an error being reported. Only an empty value yields a message. IsValid checks
 * the same range separately, and only in every-N-days mode.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern
{
	public class DailyRecurrencePatternVM : RecurrencePatternVM, IDataErrorInfo
	{
        #region Const
        private const short DAY_RECCURRENCE_MIN_LIMIT = 1;
        private const short DAY_RECCURRENCE_MAX_LIMIT = 365;
		/// <summary>
		/// The pattern matches any character other than a digit, carriage return or line feed, so
		/// line breaks are left in place.
		/// </summary>
		private const string MATCH_NOT_DIGIT = @"[^0-9\r\n]";
		#endregion

		public bool _isStartOfWeekIsSunday;

		private readonly string MANDATORY_FIELD = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_MandatoryField", "Mandatory field");
		public bool IsStartOfWeekIsSunday
		{
			get { return _isStartOfWeekIsSunday; }
			set { _isStartOfWeekIsSunday = value; }
		}

		/// <summary>
		/// This is the complement of the same field, so setting either property changes both.
		/// Neither property raises a change notice.
		/// </summary>
		public bool IsStartOfWeekIsMonday
		{
			get { return !_isStartOfWeekIsSunday; }
			set { _isStartOfWeekIsSunday = !value; }
		}
		public string DayReccurrence { get; set; }
        private bool _isEveryWeekDay;
        public bool IsEveryWeekDay
		{
			get { return _isEveryWeekDay; }
			set
			{
				_isEveryWeekDay = value;
				RaisePropertyChanged("IsEveryWeekDay");
			}
		}

        private bool _isEachXDay;

        public bool IsEachXDays
        {
            get { return _isEachXDay; }
            set
            {
                _isEachXDay = value;
                RaisePropertyChanged("IsEachXDays");
            }
        }

		public DailyRecurrencePatternVM()
		{
			InitData();
		}

		private void InitData()
		{
            IsEachXDays = false;
            IsEveryWeekDay = true;
			DayReccurrence = "1";


            // Any other enum value falls to default and leaves the field at its initial false,
            // which means the week starts on Monday.
            switch (FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.WeekStartsAt)
            {
                case WeekStartsAtEnum.Os:
                    if (Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Sunday)
                    {
                        _isStartOfWeekIsSunday = true;
                    }
                    else
                    {
                        _isStartOfWeekIsSunday = false;
                    }
                    break;
                case WeekStartsAtEnum.Sunday:
                    _isStartOfWeekIsSunday = true;
                    break;
                case WeekStartsAtEnum.Monday:
                    _isStartOfWeekIsSunday =false;
                    break;
                default:
                    break;
            }
		}

		#region Control validation

		string IDataErrorInfo.Error
		{
			get { return null; }
		}

		string IDataErrorInfo.this[string propertyName]
		{
			get
			{
				return GetDayReccurrenceValidationError(propertyName);
			}
		}

		private string GetDayReccurrenceValidationError(string propertyName)
		{
			// Properties outside PropertiesToValidate report no error.
			if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
			{
				return null;
			}

			string error = null;

			if (propertyName == "DayReccurrence")
			{
				error = this.ValidateDayReccurrenceTB();
			}
			return error;
		}
		private string ValidateDayReccurrenceTB()
		{
			if (string.IsNullOrEmpty(this.DayReccurrence))
			{
				return MANDATORY_FIELD;
			}

			Regex regex = new Regex(MATCH_NOT_DIGIT);
			string result = regex.Replace(this.DayReccurrence, "");

			// For example, "1a2" becomes "12" and is written back. The method returns no error,
			// and the notice lets the bound control show the cleaned text.
			if (!result.Equals(this.DayReccurrence))
			{
				this.DayReccurrence = result;
				RaisePropertyChanged("DayReccurrence");
				return null;
			}

			short intDayReccurrence;
			// A digits-only value too large for short, such as "99999", fails here and is returned
			// unchanged with no error. IsValid then rejects it.
			if (!short.TryParse(this.DayReccurrence, out intDayReccurrence))
			{
				return null;
			}

			// Only digits remain at this point, so values cannot be negative. "0" becomes "1" and
			// "400" becomes "365".
			if (intDayReccurrence < DAY_RECCURRENCE_MIN_LIMIT)
			{
				this.DayReccurrence = DAY_RECCURRENCE_MIN_LIMIT.ToString();
				RaisePropertyChanged("DayReccurrence");
				return null;
			}
			else if (intDayReccurrence > DAY_RECCURRENCE_MAX_LIMIT)
			{
				this.DayReccurrence = DAY_RECCURRENCE_MAX_LIMIT.ToString();
				RaisePropertyChanged("DayReccurrence");
				return null;
			}

			return null;
		}

		public override bool IsValid()
		{
            // In every-weekday mode neither check runs, so DayReccurrence is not looked at and the
            // method returns true. In every-N-days mode, "0" parses but fails the range check.
            short intDayReccurrence = DAY_RECCURRENCE_MIN_LIMIT;
            if (IsEachXDays)
            {
                if (!short.TryParse(this.DayReccurrence, out intDayReccurrence))
                    return false;
            }
            if (IsEachXDays)
            {
                if (string.IsNullOrEmpty(this.DayReccurrence) || intDayReccurrence < DAY_RECCURRENCE_MIN_LIMIT || intDayReccurrence > DAY_RECCURRENCE_MAX_LIMIT)
                {
                    return false;
                }
            }
			return true;
		}
		private static readonly string[] PropertiesToValidate = new string[] { "DayReccurrence" };
		#endregion

	}
}
