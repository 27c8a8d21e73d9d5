using System;

namespace TelroLor
{
	/// <summary>
	/// A date and time value struct representing dates and times from 0:00 Thu 01/01/1970 onward,
	/// with the addition of nanosecond portions of seconds;
	/// An instance of PQZDateTime can represent any time as a number of nanoseconds since 0:00 Thu 01/01/1970.
	/// </summary>
	public struct PQZDateTime : IComparable<PQZDateTime>, IEquatable<PQZDateTime>
    {
		/// <summary>
		/// DateTime.Ticks value of 0:00 01/01/1970. Subtracting it turns DateTime ticks into ticks
		/// since 1970, which are then scaled by 100 to nanoseconds. Only the nanosecond count is
		/// stored, so default(PQZDateTime) is 0:00 01/01/1970.
		/// </summary>
		public const Int64 TIME_SHIFT_IN_TICKS = 621355968000000000;

		public const Int64 MIN_VALUE_IN_NANOSECONDS = 0;
		/// <summary>
		/// Int64.MaxValue nanoseconds is about 292 years, so the latest representable value falls
		/// in the year 2262.
		/// </summary>
		public const Int64 MAX_VALUE_IN_NANOSECONDS = Int64.MaxValue;

		/// <summary>
		/// The ticks in nanoseconds.
		/// The PQZ time format begins from 0:00 Thu 01/01/1970.
		/// </summary>
		public Int64 TicksTelroLor { get; private set; }

		/// <summary>
		/// Kind is Unspecified. Every calendar property below goes through this conversion on each
		/// access, and the conversion drops the last two nanosecond digits (see GetTimeInTicks).
		/// </summary>
		public DateTime DateTime => GetTimeInDateTime();

		/// <summary>
		/// Same as <see cref="DateTime"/> for <see cref="DateTime.Kind"/> == Kind.Utc.
		/// </summary>
		public DateTime DateTimeUTC => GetTimeInDateTimeUTC();

		/// <summary>
		/// Time of day is cleared. The value is built through the DateTime constructor, so the same
		/// 1970 range check applies.
		/// </summary>
		public PQZDateTime Date => new PQZDateTime(Year, Month, Day);

		public int Day => DateTime.Day;

		public DayOfWeek DayOfWeek => DateTime.DayOfWeek;

		public int DayOfYear => DateTime.DayOfYear;

		public int Hour => DateTime.Hour;

		public int Millisecond => DateTime.Millisecond;

		public int Minute => DateTime.Minute;

		public int Month => DateTime.Month;

		/// <returns>A PQZDateTime object defined as Now</returns>
		public static PQZDateTime NowTelroLor => new PQZDateTime(DateTime.Now);

		/// <returns>A PQZDateTime object defined as UTC now</returns>
		public static PQZDateTime UtcNowTelroLor => new PQZDateTime(DateTime.UtcNow);

		public int Second => DateTime.Second;

		/// <summary>
		/// 1 tick = 100 PQZ ticks.
		/// </summary>
		public long TicksDateTimeFormat => DateTime.Ticks;

		public TimeSpan TimeOfDay => DateTime.TimeOfDay;

		public int Year => DateTime.Year;

		/// <summary>
		/// Sub-millisecond part in whole microseconds, taken from the raw count rather than from
		/// DateTime. For example, 1,234,567 ns % 1,000,000 = 234,567, and / 1,000 gives 234.
		/// </summary>
		public int Microsecond => (int)(TicksTelroLor % (int)PQZTimeSpan.PQZTicksPerMillisecond / PQZTimeSpan.PQZTicksPerMicrosecond);

		/// <summary>
		/// For example, 1,234,567 ns gives 567.
		/// </summary>
		public int Nanosecond => (int)(TicksTelroLor % PQZTimeSpan.PQZTicksPerMicrosecond);

		public static readonly PQZDateTime MinValue = new PQZDateTime(MIN_VALUE_IN_NANOSECONDS);
		public static readonly PQZDateTime MaxValue = new PQZDateTime(MAX_VALUE_IN_NANOSECONDS);

		/// <summary>
		/// Constructor from number of PQZ ticks which defines the TelroLor.
		/// </summary>
		/// <param name="PQZTicks">the given time as PQZ ticks</param>
		public PQZDateTime(long PQZTicks) : this()
		{
			// Zero is the 1970 start, and negative counts are rejected.
			if (PQZTicks < 0 || PQZTicks > MAX_VALUE_IN_NANOSECONDS)
			{
				throw new ArgumentOutOfRangeException("The value must be between PQZDateTime.MinValue.PQZTicks and PQZDateTime.MaxValue.PQZTicks");
			}

			TicksTelroLor = PQZTicks;
		}

		/// <summary>
		/// Constructor from a DateTime object, which must be in the PQZDateTime range.
		/// </summary>
		/// <param name="DateTime">the given time as DateTime object</param>
		public PQZDateTime(DateTime DateTime) : this()
		{
			// DateTime comparison looks only at ticks, not at Kind, so a local time is stored as
			// the same wall-clock reading as a UTC one, and NowTelroLor holds local clock time.
			// Passing this check also keeps the multiplication below within Int64.
			if (DateTime < PQZDateTime.MinValue.DateTime || DateTime > PQZDateTime.MaxValue.DateTime)
			{
				throw new ArgumentOutOfRangeException("The value must be between PQZDateTime.MinValue.Date and PQZDateTime.MaxValue.Date");
			}

			// For example, 0:00:01 01/01/1970 is 10,000,000 ticks past the shift and is stored as
			// 1,000,000,000 ns.
			TicksTelroLor = (DateTime.Ticks - TIME_SHIFT_IN_TICKS) * PQZTimeSpan.PQZTicksPerDateTimeTick;
		}

		public PQZDateTime(int year, int month, int day) : this(new DateTime(year, month, day))
		{

		}

		public PQZDateTime(int year, int month, int day, int hour, int minute, int second) : this(new DateTime(year, month, day, hour, minute, second))
		{

		}

		public PQZDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond) : this(new DateTime(year, month, day, hour, minute, second, millisecond))
		{

		}

		/// <remarks>
		/// 1 DateTime tick = 100 ns.
		/// 1 PQZ tick = 1 ns = 10^-9 sec.
		/// 1 sec = 10^6 microsec = 10^9 ns.
		/// </remarks>
		public PQZDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int microsecond, int nanosecond) : this()
		{
			// The DateTime constructor throws for invalid calendar fields before the range check
			// here runs.
			var dateTime = new DateTime(year, month, day, hour, minute, second, millisecond);

			if (dateTime < PQZDateTime.MinValue.DateTime || dateTime > PQZDateTime.MaxValue.DateTime)
			{
				throw new ArgumentOutOfRangeException("The value must be between PQZDateTime.MinValue.Date and PQZDateTime.MaxValue.Date");
			}

			// Note: the PQZTicks variable must be defined after the check above,
			// so if setting the time fails due to the condition above
			// the time will not be set at all.
			Int64 PQZTicks = (dateTime.Ticks - TIME_SHIFT_IN_TICKS) * PQZTimeSpan.PQZTicksPerDateTimeTick;

			try
			{
				// Microseconds and nanoseconds are added on top of the millisecond-precision
				// DateTime value. checked turns a sum past Int64.MaxValue into an
				// OverflowException, which is rethrown below with a range message.
				PQZTicks = checked(PQZTicks + microsecond * PQZTimeSpan.PQZTicksPerMicrosecond + nanosecond);
			}
			catch (OverflowException exception)
			{
				throw new OverflowException("The return value is less than PQZDateTime.MinValue or greater than PQZDateTime.MaxValue " + exception.Message);
			}

			TicksTelroLor = PQZTicks;
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the value of the specified PQZTimeSpan to the value
		/// of this instance.
		/// </summary>
		/// <param name="value">A positive or negative time interval</param>
		/// <returns>The resulting value.</returns>
		public PQZDateTime Add(PQZTimeSpan value)
		{
			return this + value;
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of days to the value of
		/// this instance.
		/// </summary>
		/// <param name="value">A number of days; can be negative</param>
		public PQZDateTime AddDays(double value)
		{
			return this + PQZTimeSpan.FromDays(value);
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of hours to the value of
		/// this instance.
		/// </summary>
		/// <param name="value">A number of hours; can be negative</param>
		public PQZDateTime AddHours(double value)
		{
			return this + PQZTimeSpan.FromHours(value);
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of milliseconds to the value
		/// of this instance.
		/// </summary>
		/// <param name="value">A number of milliseconds; can be negative</param>
		public PQZDateTime AddMilliseconds(double value)
		{
			return this + PQZTimeSpan.FromMilliseconds(value);
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of minutes to the value of
		/// this instance.
		/// </summary>
		/// <param name="value">A number of minutes; can be negative</param>
		public PQZDateTime AddMinutes(double value)
		{
			return this + PQZTimeSpan.FromMinutes(value);
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of months to the value of
		/// this instance.
		/// </summary>
		/// <param name="months">A number of months; can be negative</param>
		public PQZDateTime AddMonths(int months)
		{
			// Month arithmetic goes through DateTime, so month lengths and leap days apply. The
			// last two nanosecond digits are lost in the round trip.
			return new PQZDateTime(DateTime.AddMonths(months));
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of seconds to the value of
		/// this instance.
		/// </summary>
		/// <param name="value">A number of seconds; can be negative</param>
		public PQZDateTime AddSeconds(double value)
		{
			return this + PQZTimeSpan.FromSeconds(value);
		}

		public PQZDateTime AddDateTimeTicks(Int64 value)
		{
			return this + PQZTimeSpan.FromDateTimeTicks(value);
		}

		public PQZDateTime AddPQZDateTimeTicks(Int64 value)
		{
			return this + PQZTimeSpan.FromPQZTicks(value);
		}

		/// <summary>
		/// Return a new PQZDateTime that adds the specified number of years to the value of
		/// this instance.
		/// </summary>
		/// <param name="value">A number of years; can be negative</param>
		public PQZDateTime AddYears(int value)
		{
			// As with AddMonths, calendar rules apply and the last two nanosecond digits are lost.
			return new PQZDateTime(DateTime.AddYears(value));
		}

		public override string ToString()
		{
			// Layout is dd/MM/yyyy HH:mm:ss.fff.<micro>.<nano>, which is the layout TryParse reads
			// back. The micro and nano parts are not zero-padded, so 5 µs 7 ns gives "...000.5.7".
			return DateTime.ToString("dd/MM/yyyy HH:mm:ss.fff") + "." + Microsecond.ToString() + "." + Nanosecond.ToString();
		}

		/// <summary>
		/// Returns a string of <see cref="PQZDateTime"/> converted to the given format.
		/// The accepted format characters are the same as <see cref="DateTime"/>,
		/// except that no space is needed between the milliseconds and nanoseconds.
		/// </summary>
		/// <returns>Returns a string of PQZDateTime converted to the given format</returns>
		public string ToString(string format, int numberOfNanosecondsDigits = 0)
		{
			if (numberOfNanosecondsDigits < 0 || numberOfNanosecondsDigits > 3)
			{
				throw new ArgumentOutOfRangeException("Number of nanoseconds digits  must be 0-3");
			}

			// "tt" is removed before formatting, and the AM/PM designator is appended at the very
			// end, after any nanosecond digits. A space before "tt" in the format is kept as one
			// space.
			bool isTT = false;
			bool isSpaceBeforeTT = false;
			if (format.Contains("tt"))
			{
				isTT = true;
				if (format.Contains(" tt"))
				{
					isSpaceBeforeTT = true;
				}
				format = format.Replace("tt", ""); // Removing tt
			}

			// TrimEnd removes the trailing space left where " tt" was cut out.
			string result = DateTime.ToString(format).TrimEnd();

			int nanoseconds = 0;
			if (numberOfNanosecondsDigits == 3) nanoseconds = this.Nanosecond;
			else if (numberOfNanosecondsDigits == 2) nanoseconds = this.Nanosecond / 10;
			else if (numberOfNanosecondsDigits == 1) nanoseconds = this.Nanosecond / 100;
			// A zero value appends nothing, so the output length varies with the value.
			if (nanoseconds != 0)
			{
				result += string.Format("{0:" + new string('0', numberOfNanosecondsDigits) + "}", nanoseconds);
			}

			if (isTT)
			{
				string tt = DateTime.ToString("tt");
				if (isSpaceBeforeTT)
				{
					result += " " + tt;
				}
				else
				{
					result += tt;
				}
			}

			return result;
		}

		public static bool TryParse(string s, out PQZDateTime result)
		{
			// An out parameter must be set on every path, and MinValue is what callers get on each
			// false return.
			result = MinValue;

			// Expects exactly one space, a date of three '/' parts (day/month/year), and a time
			// whose seconds part has four '.' parts: seconds, milliseconds, microseconds,
			// nanoseconds. This is what ToString() produces.
			string[] parts = s.Split(' ');
			if (parts.Length != 2)
			{
				return false;
			}

			string[] date = parts[0].Split('/');
			if (date.Length != 3)
			{
				return false;
			}

			int day;
			bool didParse = Int32.TryParse(date[0], out day);
			if (!didParse)
			{
				return false;
			}

			int month;
			didParse = Int32.TryParse(date[1], out month);
			if (!didParse)
			{
				return false;
			}

			int year;
			didParse = Int32.TryParse(date[2], out year);
			if (!didParse)
			{
				return false;
			}

			// All fields are parsed first and range-checked afterwards, and any failure returns
			// false.
			if (day < 1 || day > 31)
			{
				return false;
			}

			if (month < 1 || month > 12)
			{
				return false;
			}

			if(year < 1970 || year > 9999)
            {
				return false;
            }

			if (day > DateTime.DaysInMonth(year, month))
			{
				return false;
			}

			string[] time = parts[1].Split(':');
			if (time.Length != 3)
			{
				return false;
			}

			int hour;
			didParse = Int32.TryParse(time[0], out hour);
			if (!didParse)
			{
				return false;
			}

			int minute;
			didParse = Int32.TryParse(time[1], out minute);
			if (!didParse)
			{
				return false;
			}

			string[] SecondsAndFractions = time[2].Split('.');
			if (SecondsAndFractions.Length != 4)
			{
				return false;
			}

			int seconds;
			didParse = Int32.TryParse(SecondsAndFractions[0], out seconds);
			if (!didParse)
			{
				return false;
			}

			int millisec;
			didParse = Int32.TryParse(SecondsAndFractions[1], out millisec);
			if (!didParse)
			{
				return false;
			}

			int microsec;
			didParse = Int32.TryParse(SecondsAndFractions[2], out microsec);
			if (!didParse)
			{
				return false;
			}

			int nanosec;
			didParse = Int32.TryParse(SecondsAndFractions[3], out nanosec);
			if (!didParse)
			{
				return false;
			}

			if (hour < 0 || hour > 23)
			{
				return false;
			}

			if (minute < 0 || minute > 59)
			{
				return false;
			}


			if (seconds < 0 || seconds > 59)
			{
				return false;
			}

			if (millisec < 0 || millisec > 999)
			{
				return false;
			}

			if (microsec < 0 || microsec > 999)
			{
				return false;
			}

			if (nanosec < 0 || nanosec > 999)
			{
				return false;
			}

			result = new PQZDateTime(year, month, day, hour, minute, seconds, millisec, microsec, nanosec);
			return true;
		}

		private long GetTimeInTicks()
        {
			// Integer division drops the last two nanosecond digits, so 1,234 ns becomes 12
			// DateTime ticks. Counts are never negative, so this always rounds down.
			return (TicksTelroLor / PQZTimeSpan.PQZTicksPerDateTimeTick) + TIME_SHIFT_IN_TICKS;
        }

		private DateTime GetTimeInDateTime()
        {
			Int64 time = GetTimeInTicks();
			return new DateTime(time);
        }
		private DateTime GetTimeInDateTimeUTC()
        {
			long time = GetTimeInTicks();
			return new DateTime(time, DateTimeKind.Utc);
        }

		#region Operators
		public static PQZTimeSpan operator -(PQZDateTime d1, PQZDateTime d2)
		{
			// Both counts are non-negative, so the difference stays within ±Int64.MaxValue and
			// cannot overflow. An earlier d1 gives a negative span.
			return new PQZTimeSpan(d1.TicksTelroLor - d2.TicksTelroLor);
		}

		public static PQZDateTime operator -(PQZDateTime d, PQZTimeSpan t)
		{
			Int64 zalrenorTicks = 0;
			try
			{
				// A result below zero passes this check and is then rejected by the constructor
				// with ArgumentOutOfRangeException, for example 10 ns − 20 ns.
				zalrenorTicks = checked(d.TicksTelroLor - t.TicksTelroLor);
			}
			catch (OverflowException exception)
			{
				throw new OverflowException("The return value is less than PQZDateTime.MinValue or greater than PQZDateTime.MaxValue " + exception.Message);
			}
			return new PQZDateTime(zalrenorTicks);
		}

		public static bool operator ==(PQZDateTime d1, PQZDateTime d2)
		{
			return d1.Equals(d2);
		}

		public static bool operator !=(PQZDateTime d1, PQZDateTime d2)
		{
			return !d1.Equals(d2);
		}

		public static PQZDateTime operator +(PQZDateTime d, PQZTimeSpan t)
		{
			Int64 zalrenorTicks = 0;
			try
			{
				// In an unchecked context, a sum past Int64.MaxValue wraps to a negative value. A
				// positive span whose sum wraps negative returns MaxValue here instead of throwing.
				if (t.TicksTelroLor > 0 && d.TicksTelroLor + t.TicksTelroLor < 0)
				{
					return PQZDateTime.MaxValue;
                }
				zalrenorTicks = checked(d.TicksTelroLor + t.TicksTelroLor);
			}
			catch (OverflowException exception)
			{
				throw new OverflowException("The return value is less than PQZDateTime.MinValue or greater than PQZDateTime.MaxValue " + exception.Message);
			}
			return new PQZDateTime(zalrenorTicks);
		}

		public static bool operator <(PQZDateTime t1, PQZDateTime t2)
		{
			return t1.CompareTo(t2) < 0;
		}

		public static bool operator <=(PQZDateTime t1, PQZDateTime t2)
		{
			return t1.CompareTo(t2) <= 0;
		}

		public static bool operator >(PQZDateTime t1, PQZDateTime t2)
		{
			return t1.CompareTo(t2) > 0;
		}

		public static bool operator >=(PQZDateTime t1, PQZDateTime t2)
		{
			return t1.CompareTo(t2) >= 0;
		}
		#endregion

		public int CompareTo(PQZDateTime other)
		{
            // Compares field by field, largest unit first. The fields together fix the nanosecond
            // count, so the result agrees with comparing TicksTelroLor, and 0 coincides with
            // Equals. Each field access converts to DateTime again.
            if (Year > other.Year)
				return 1;
			else if (Year == other.Year)
            {
				if (Month > other.Month)
					return 1;
				else if (Month == other.Month)
                {
					if (Day > other.Day)
						return 1;
					else if (Day == other.Day)
                    {
						if (Hour > other.Hour)
							return 1;
						else if(Hour == other.Hour)
                        {
							if (Minute > other.Minute)
								return 1;
							else if (Minute == other.Minute)
                            {
								if (Second > other.Second)
									return 1;
								else if (Second == other.Second)
                                {
									if (Millisecond > other.Millisecond)
										return 1;
									else if (Millisecond == other.Millisecond)
                                    {
										if (Microsecond > other.Microsecond)
											return 1;
										else if (Microsecond == other.Microsecond)
                                        {
											if (Nanosecond > other.Nanosecond)
												return 1;
											else if (Nanosecond == other.Nanosecond)
												return 0;
											else
												return -1;
                                        }
										else
											return -1;

                                    }
									else
										return -1;
                                }
								else
									return -1;
                            }
							else
								return -1;
                        }
						else
							return -1;
                    }
					else
						return -1;
                }
				else
					return -1;
            }
			else
				return -1;
		}

		public override bool Equals(object obj)
		{
			return obj is PQZDateTime && Equals((PQZDateTime)obj);
		}

		public bool Equals(PQZDateTime other)
		{
			// Equality and the hash use the raw nanosecond count only.
			return this.TicksTelroLor == other.TicksTelroLor;
		}

		public override int GetHashCode()
		{
			return TicksTelroLor.GetHashCode();
		}
	}
}
