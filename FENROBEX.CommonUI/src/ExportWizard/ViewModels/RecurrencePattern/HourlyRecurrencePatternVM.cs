/*
 * Holds the minute and second within the hour for an hourly recurrence. The parameterless
 * constructor takes both from the local clock, the other stores the given values unchecked, and
 * IsValid always returns true.
 */
using System;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.RecurrencePattern
{
	public class HourlyRecurrencePatternVM : RecurrencePatternVM
	{

		public int MinutesPart { get; set; }
		public int SecondsPart { get; set; }


		public HourlyRecurrencePatternVM()
		{
			InitData();
		}

		public HourlyRecurrencePatternVM(int minutes, int seconds)
		{
			InitData(minutes, seconds);
		}

		private void InitData()
		{
			// Each part reads the clock separately.
			this.MinutesPart = DateTime.Now.TimeOfDay.Minutes;
			this.SecondsPart = DateTime.Now.TimeOfDay.Seconds;
		}

		private void InitData(int minutes, int seconds)
		{
			this.MinutesPart = minutes;
			this.SecondsPart = seconds;
		}

		public override bool IsValid()
		{
			return true;
		}
	}
}
