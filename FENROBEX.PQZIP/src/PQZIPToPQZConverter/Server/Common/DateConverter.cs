using System;

namespace FENROBEX.PQZIPToPQZConverter.Server.Common
{
	public static class DateConverter
	{
		/// <summary>
		/// Time String value groups
		/// </summary>
		public enum DateTimeGroup
		{
			/// <summary>
			/// Microseconds
			/// </summary>
			MicroSeconds,

			/// <summary>
			/// Milliseconds
			/// </summary>
			MilliSeconds,
			/// <summary>
			/// Seconds
			/// </summary>
			Seconds,
			/// <summary>
			/// Minutes
			/// </summary>
			Minutes,
			/// <summary>
			/// Hours
			/// </summary>
			Hours,
			/// <summary>
			/// Days
			/// </summary>
			Days,
			/// <summary>
			/// Months
			/// </summary>
			Months
		}

		/// <summary>
		/// Convert time in ticks into a human readble string 
		/// </summary>
		/// <param name="Time">Time to convert in ticks</param>
		/// <param name="Text">Human readble string</param>
		/// <param name="Group">Range group for the string used, to be able to display the correct unit</param>
		public static void Time2String(long Time, out string Text, out DateTimeGroup Group)
		{
			Time2String(new TimeSpan(Time), out Text, out Group);
		}

		/// <summary>
		/// Convert time in TimeSpan into a human readble string 
		/// </summary>
		/// <param name="Time">Time to convert</param>
		/// <param name="Text">Human readble string</param>
		/// <param name="Group">Range group for the string used, to be able to display the correct unit</param>
		public static void Time2String(TimeSpan Time, out string Text, out DateTimeGroup Group)
		{
			Text = string.Empty;

			// Zero is reported as seconds so the caller always has a unit to show.
			if (Time == TimeSpan.Zero)
			{
				Text = "0";
				Group = DateTimeGroup.Seconds;

				return;
			}

			// Below one millisecond the value is shown in microseconds, e.g. 0.25 ms gives
			// "250.000".
			if (Time.TotalMilliseconds < 1)
			{
				double TmM = Time.TotalMilliseconds * 1000;
				Text = TmM.ToString("F3");
				Group = DateTimeGroup.MicroSeconds;
				return;
			}
			if (Time.TotalMilliseconds < 1000)
			{
				Text = Time.TotalMilliseconds.ToString("F3");
				Group = DateTimeGroup.MilliSeconds;
				return;
			}
			// Only the seconds component is used, with the millisecond component appended after a
			// dot.
			if (Time.TotalSeconds < 60)
			{
				Text = Time.Seconds.ToString("F0");
				if (Time.Milliseconds > 0) Text = Text + "." + Time.Milliseconds.ToString("D3");
				Group = DateTimeGroup.Seconds;
				return;
			}
			// Minutes are shown as m or m:ss; the seconds part is omitted when it is zero.
			if (Time.TotalMinutes < 60)
			{
				Text = Time.Minutes.ToString("F0");
				if (Time.Seconds > 0) Text = Text + ":" + Time.Seconds.ToString("D2");
				Group = DateTimeGroup.Minutes;
				return;
			}
			if (Time.TotalHours < 24)
			{
				Text = Time.Hours.ToString("F0");
				if (Time.Minutes > 0) Text = Text + ":" + Time.Minutes.ToString("D2");
				Group = DateTimeGroup.Hours;
				return;
			}
			// From one day on, days are shown as a fraction, e.g. 36 hours gives "1.500".
			if (Time.TotalDays < 30)
			{
				Text = Time.TotalDays.ToString("F3");
				Group = DateTimeGroup.Days;
				return;
			}

			// A month is taken as exactly 30 days, e.g. 45 days gives "1.500".
			double Months = Time.TotalDays / 30;
			Text = Months.ToString("F3");
			Group = DateTimeGroup.Months;
		}
	}
}
