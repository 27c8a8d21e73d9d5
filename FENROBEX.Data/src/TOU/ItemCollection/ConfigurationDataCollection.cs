using System;
using System.Globalization;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Data.TOU.ItemCollection
{
	/// <summary>
	/// The calendar settings of a TOU configuration: names, billing day, week start, currency
	/// and effective range.
	/// </summary>
	public class ConfigurationDataCollection
	{
		public ConfigurationDataCollection()
		{
			CalendarName = string.Empty;
			Currency = string.Empty;
			BillingDay = 1;
		}

		public string CalendarName { get; set; }

		public string UtilityCompanyName { get; set; }

		public string Description { get; set; }

		public int BillingDay { get; set; }

		public WeekStartsAtEnum WeekStartAt { get; set; }

		public string Currency { get; set; }

		public HoursAndMinutesData GMT { get; set; }

		public DateTime EffectiveStartDate { get; set; }

		public DateTime EffectiveEndDate { get; set; }

		/// <summary>
		/// Sunday or Monday; Auto takes the first day of the current culture's week (Monday
		/// unless that is Sunday).
		/// </summary>
		public DayType GetBillingWeekStartDay()
		{
			switch (WeekStartAt)
			{
				case WeekStartsAtEnum.Sunday:
					return DayType.Sunday;
				case WeekStartsAtEnum.Monday:
					return DayType.Monday;
				default:
					return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Sunday ? DayType.Sunday : DayType.Monday;
			}
		}
	}
}
