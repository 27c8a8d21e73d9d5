/*
 * Turns a numeric axis into calendar-aware ticks. AdjustStep snaps a requested step to a whole
 * number of years, or to the next row of a fixed step table. GetFirstStep chooses a mode from the
 * step (years, months, quarters, half months, weeks or plain multiples) and moves the first tick
 * to a period end. GetNextStep and TransformValue then walk from tick to tick in that mode, and
 * Format renders each tick with a pattern taken from the axis's custom format. The mode flags,
 * label pattern and remembered year are instance state set by GetFirstStep, so it has to run
 * before the other calls of each pass.
 */
using System;
using System.Globalization;

namespace DravoTec.WebForms
{
	internal class DateTimeAxisScale : AxisDataCursor, AxisStepper
	{
		/// <summary>
		/// Set once GetFirstStep reaches first-label placement; makes TransformValue move each
		/// month tick to the last day of its month.
		/// </summary>
		private bool snapToMonthEnd;

		private bool useMonths;

		private bool useYears;

		private bool useHalfMonths;

		private bool useWeeks;

		private bool useQuarters;

		/// <summary>
		/// Year of the last month label that got the year suffix; -1 forces the suffix onto the
		/// next month label.
		/// </summary>
		private int lastYear;

		/// <summary>
		/// Date pattern for labels; null makes Format fall back to plain number formatting.
		/// </summary>
		private string labelFormat;

		private string yearSuffix;

		public DateTimeAxisScale(Axis axis, IDataArray data, int index) : base(axis, data, index)
		{
		}

		public bool IsActive()
		{
			return true;
		}

		public void AdjustRange(ref double min, ref double max)
		{
		}

		/// <summary>
		/// Steps above 365 become whole multiples of 365, with a minor step of a tenth of the years
		/// rounded up: a step of 400 gives 2 years, so step 730 and minor step 365. Smaller steps
		/// take the first table row whose threshold they exceed.
		/// </summary>
		public void AdjustStep(double range, ref double step, ref double minorStep)
		{
			if (step > 365)
			{
				double years = Math.Ceiling(step / 365);
				step = years * 365;
				minorStep = Math.Ceiling(years / 10) * 365;
				return;
			}

			double newStep = 0;
			double newMinorStep = 0;
			AxisFormat format = ownerAxis.LabelsFormat.Format;

			// Outside the Time and DateTime formats a step below one is raised to one; newStep
			// stays zero, so that step also becomes the minor step.
			if (format != AxisFormat.Time && format != AxisFormat.DateTime && step < 1)
			{
				step = 1;
			}
			else
			{
				int count = stepTable.GetUpperBound(0) + 1;
				// Rows are ordered by falling threshold, so the first match is the coarsest: a
				// step of 100 fails 180 but exceeds 90, giving step 180 and minor step 30.
				for (int row = 0; row < count; row++)
				{
					if (step > stepTable[row, 0])
					{
						newStep = stepTable[row, 1];
						newMinorStep = stepTable[row, 2];
						break;
					}
				}
			}

			// No row matched, because the step is at or below the last threshold, so the step is
			// kept and also used as the minor step.
			if (newStep == 0)
			{
				minorStep = step;
				return;
			}

			step = newStep;
			if ((ownerAxis.Style & AxisStyles.AutoMinorStep) == 0)
				minorStep = 0;
			else
				minorStep = newMinorStep;
		}

		public double GetFirstStep(double value, double origin, double step, ref bool centered)
		{
			bool centerable = false;
			InitializeData();
			unitStep = Math.Abs(step);
			value = SeekValue(value, origin);
			// Mode flags and the remembered year are reset on each call because TransformValue and
			// Format read them afterwards.
			useMonths = useYears = useHalfMonths = useWeeks = snapToMonthEnd = useQuarters = false;
			lastYear = -1;

			// A step of 365 or more means years, an exact multiple of 30 means months (90 meaning
			// quarters), and exactly 15 or 7 means half months or weeks; anything else is stepped
			// as a plain multiple. Only single years, single months and quarters may be centered.
			if (unitStep >= 365)
			{
				useYears = true;
				centerable = unitStep < 730;
			}
			else
			{
				int months = (int)unitStep / 30;
				if (months * 30 == unitStep)
				{
					useMonths = true;
					if (months == 3)
					{
						useQuarters = true;
						centerable = true;
					}
					else
					{
						centerable = months == 1;
					}
				}
				else if (unitStep == 15)
				{
					useHalfMonths = true;
				}
				else if (unitStep == 7)
				{
					useWeeks = true;
				}
			}

			labelFormat = null;
			yearSuffix = null;

			// Without AutoFirstLabel no first tick is placed and the label pattern stays null, so
			// Format prints plain numbers.
			if ((ownerAxis.Style & AxisStyles.AutoFirstLabel) == 0)
				return 0;

			if ((ownerAxis.Style & AxisStyles.AutoCenter) != 0 && centerable)
				centered = true;

			snapToMonthEnd = true;

			if (centered)
			{
				labelFormat = ownerAxis.LabelsFormat.CustomFormat;
				yearSuffix = null;
				if (!string.IsNullOrEmpty(labelFormat))
				{
					// The custom format is split on ';' into up to five parts: the pattern for
					// other steps, the month pattern, the year suffix, the quarter pattern and the
					// year pattern. A missing or empty part falls back to the built-in default
					// below.
					string[] formats = labelFormat.Split(';');
					if (useMonths)
					{
						if (useQuarters)
							labelFormat = formats.Length < 4 ? null : formats[3];
						else
							labelFormat = formats.Length < 2 ? null : formats[1];
						yearSuffix = formats.Length < 3 ? null : formats[2];
					}
					else if (useYears)
					{
						labelFormat = formats.Length < 5 ? null : formats[4];
					}
					else
					{
						labelFormat = formats[0];
					}
				}

				if (yearSuffix == null)
					yearSuffix = " `yy";

				// The quarter default keeps a {q} placeholder that Format replaces with the
				// quarter number.
				if (string.IsNullOrEmpty(labelFormat))
				{
					if (useMonths)
					{
						if (useQuarters)
							labelFormat = "Q{q}";
						else
							labelFormat = ownerAxis.LabelsFormat.Format != AxisFormat.LongDate ? "MMM" : "MMMM";
					}
					else if (useYears)
					{
						labelFormat = "yyyy";
					}
					else
					{
						labelFormat = null;
					}
				}
			}

			DateTime date = DrawingHelper.FromOADateValue(value);
			if (useMonths)
			{
				if (useQuarters)
				{
					// Moves to the last day of the quarter's final month: May gives (5 + 2) / 3 *
					// 3 = 6, so June 30.
					int quarterEnd = (date.Month + 2) / 3 * 3;
					date = new DateTime(date.Year, quarterEnd, DateTime.DaysInMonth(date.Year, quarterEnd));
				}
				else
				{
					int days = DateTime.DaysInMonth(date.Year, date.Month);
					if (date.Day != days)
						date = new DateTime(date.Year, date.Month, days);
				}
			}
			else if (useHalfMonths)
			{
				if (date.Day <= 15)
					date = new DateTime(date.Year, date.Month, 15);
				else
					date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
			}
			else if (useWeeks)
			{
				// DayOfWeek counts Sunday as 0, so this lands on the next Sunday: a Wednesday adds
				// 4 days, and a Sunday adds a full 7.
				date = date.AddDays((double)(7 - (int)date.DayOfWeek));
			}
			else if (useYears)
			{
				date = new DateTime(date.Year, 12, DateTime.DaysInMonth(date.Year, 12));
			}
			else
			{
				// Plain steps round up to the next multiple of the step.
				date = DrawingHelper.FromOADateValue(Math.Ceiling(value / unitStep) * unitStep);
			}

			double first = DrawingHelper.ToOADateValue(date);
			return AdvanceCursor(true, first - value, ref first);
		}

		public double GetNextStep(double value, double limit, out bool hasData, out bool showLabel, ref double next)
		{
			showLabel = true;
			hasData = HasData();
			// At or past the limit the walk ends by returning 1, and next is updated only while
			// data remains.
			if (value >= limit)
			{
				if (HasData())
					next = GetEffectiveValue(value);
				return 1;
			}

			value = GetEffectiveValue(value);
			double following = TransformValue(value);
			return AdvanceCursor(false, following - value, ref next);
		}

		protected override double TransformValue(double value)
		{
			DateTime date = DrawingHelper.FromOADateValue(value);
			if (useMonths)
			{
				// Month steps move by step / 30 months. The snap keeps ticks on month ends:
				// AddMonths clamps January 31 to February 28, and without the snap every later
				// tick would stay on the 28th.
				date = date.AddMonths((int)(unitStep / 30));
				if (snapToMonthEnd)
				{
					int days = DateTime.DaysInMonth(date.Year, date.Month);
					if (date.Day < days)
						date = date.AddDays((double)(days - date.Day));
				}
			}
			else if (useYears)
			{
				date = date.AddYears((int)(unitStep / 365));
			}
			else if (useHalfMonths)
			{
				// Half-month ticks alternate between the 15th and the last day: the 10th goes to
				// the 15th, the 15th to the month end, and January 31 to February 15.
				int days = DateTime.DaysInMonth(date.Year, date.Month);
				if (date.Day < 15)
				{
					date = new DateTime(date.Year, date.Month, 15);
				}
				else if (date.Day != days)
				{
					date = new DateTime(date.Year, date.Month, days);
				}
				else
				{
					date = new DateTime(date.Year, date.Month, 15);
					date = date.AddMonths(1);
				}
			}
			else
			{
				// Weeks and plain steps just add the step.
				return value + unitStep;
			}
			return DrawingHelper.ToOADateValue(date);
		}

		public string Format(double value, ValueFormat format)
		{
			if (labelFormat == null)
				return format.FormatNumber(value);

			DateTime date = DrawingHelper.FromOADateValue(value);
			int year = date.Year;
			CultureInfo culture = format.Culture;
			string pattern;
			if (useQuarters)
			{
				// Quarter number from the month: August gives (8 - 1) / 3 + 1 = 3.
				int quarter = (date.Month - 1) / 3 + 1;
				pattern = labelFormat.Replace("{q}", quarter.ToString(culture));
			}
			else
			{
				pattern = labelFormat;
			}

			// The year suffix is appended only to the first month label of each year; lastYear is
			// reset in GetFirstStep, so labels must be formatted in axis order.
			if (useMonths && lastYear != year)
			{
				lastYear = year;
				return date.ToString(pattern + yearSuffix, culture);
			}
			return date.ToString(pattern, culture);
		}

		private static double[,] stepTable = new double[,]
		{
			{
				180,
				365,
				30
			},
			{
				90,
				180,
				30
			},
			{
				60,
				90,
				30
			},
			{
				30,
				60,
				15
			},
			{
				14,
				30,
				7
			},
			{
				7,
				15,
				7
			},
			{
				1,
				7,
				1
			},
			{
				0.5,
				1,
				1
			},
			{
				0.25,
				0.5,
				0.041666666666666664
			},
			{
				0.125,
				0.25,
				0.041666666666666664
			},
			{
				0.08333333333333333,
				0.125,
				0.041666666666666664
			},
			{
				0.041666666666666664,
				0.08333333333333333,
				0.041666666666666664
			},
			{
				0.020833333333333332,
				0.041666666666666664,
				0.010416666666666666
			},
			{
				0.010416666666666666,
				0.020833333333333332,
				0.003472222222222222
			},
			{
				0.006944444444444444,
				0.010416666666666666,
				0.003472222222222222
			},
			{
				0.003472222222222222,
				0.006944444444444444,
				0.003472222222222222
			},
			{
				0.0006944444444444445,
				0.003472222222222222,
				0.0006944444444444445
			},
			{
				0.00034722222222222224,
				0.0006944444444444445,
				0.00017361111111111112
			},
			{
				0.00017361111111111112,
				0.00034722222222222224,
				5.787037037037037e-05
			},
			{
				0.00011574074074074075,
				0.00017361111111111112,
				5.787037037037037e-05
			},
			{
				5.787037037037037e-05,
				0.00011574074074074075,
				5.787037037037037e-05
			},
			{
				1.1574074074074073e-05,
				5.787037037037037e-05,
				1.1574074074074073e-05
			},
			{
				5.787037037037037e-06,
				1.1574074074074073e-05,
				1.1574074074074073e-05
			}
		};
	}
}
