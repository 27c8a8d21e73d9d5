using System;
using System.Text;

namespace TelroLor
{
	/// <summary>
	/// A time interval struct representing an interval of time between two PQZDateTime values;
	/// An instance of PQZTimeSpan can represent any time as a number of nanoseconds.
	/// </summary>
	public struct PQZTimeSpan : IComparable<PQZTimeSpan>, IEquatable<PQZTimeSpan>
	{
		/// <summary>
		/// Unlike PQZDateTime, an interval may be negative and use the full Int64 range, about
		/// ±292 years. The default value equals Zero.
		/// </summary>
		public const long MIN_VALUE_IN_NANOSECONDS = Int64.MinValue;
		public const long MAX_VALUE_IN_NANOSECONDS = Int64.MaxValue;

		/// <summary>
		/// 1 tick = 100 ns.
		/// 1 PQZ tick = 1 ns = 10^-9 sec.
		/// 1 sec = 10^6 microsec = 10^9 ns.
		/// </summary>
		public const long PQZTicksPerDateTimeTick = 100;
		public const long PQZTicksPerMicrosecond = 1000;
		public const long PQZTicksPerMillisecond = 1000000;
		public const long PQZTicksPerSecond = 1000000000;
		public const long PQZTicksPerMinute = 60000000000;
		public const long PQZTicksPerHour = 3600000000000;
		public const long PQZTicksPerDay = 86400000000000;

		/// <summary>
		/// The ticks in nanoseconds
		/// </summary>
		public Int64 TicksTelroLor { get; private set; }

		/// <summary>
		/// Integer division truncates toward zero. Int64.MaxValue ns is about 106,751 days, so the
		/// int cast cannot overflow.
		/// </summary>
		public int Days => (int)(TicksTelroLor / PQZTicksPerDay);

		/// <summary>
		/// The number of hours of the current instance in the range 0-23.
		/// </summary>
		public int Hours => (int)(TotalHours % 24);

		/// <summary>
		/// The number of nanoseconds of the current instance in the range 0-999.
		/// </summary>
		public int Nanoseconds => (int)(TicksTelroLor % PQZTicksPerMicrosecond);

		/// <summary>
		/// The number of microseconds of the current instance in the range 0-999.
		/// </summary>
		public int Microseconds => (int)(TotalMicroseconds % 1000);
		
		/// <summary>
		/// The number of milliseconds of the current instance in the range 0-999.
		/// </summary>
		public int Milliseconds => (int)(TotalMilliseconds % 1000);

		/// <summary>
		/// The number of minutes of the current instance in the range 0-59.
		/// </summary>
		public int Minutes => (int)(TotalMinutes % 60);

		/// <summary>
		/// The number of seconds of the current instance in the range 0-59.
		/// </summary>
		public int Seconds => (int)(TotalSeconds % 60);

		/// <summary>
		/// Number of DateTimeTicks, which are each 100 nanoseconds.
		/// 1 ms = 10^-3 sec = 10^6 ns so 10^6 ns contain 1 ms
		/// 1 ms = 10^4 * 100 ns so 10^4 DateTimeTicks contain 1 ms
		/// 1 ns = 10^-6 ms so 10^-2 DateTimeTick should be counted per 1 PQZTick
		/// </summary>
		public long TicksDateTimeFormat => TicksTelroLor / PQZTicksPerDateTimeTick;

		/// <summary>
		/// These totals are doubles, which hold every nanosecond only up to 2^53 ns, about 104
		/// days. Hours, Minutes, Seconds, Milliseconds and Microseconds come from them through %
		/// and a truncating cast. C# % keeps the sign, so −90 minutes gives Minutes = −30.
		/// </summary>
		public double TotalDays => TicksTelroLor/(double)PQZTicksPerDay;

		public double TotalHours => TicksTelroLor / (double)PQZTicksPerHour;

		public double TotalMicroseconds => TicksTelroLor / (double)PQZTicksPerMicrosecond;

		public double TotalMilliseconds => TicksTelroLor / (double)PQZTicksPerMillisecond;

		public double TotalMinutes => TicksTelroLor / (double)PQZTicksPerMinute;

		public double TotalSeconds => TicksTelroLor / (double)PQZTicksPerSecond;

		/// <summary>
		/// TimeSpan holds 100 ns ticks, so the last two nanosecond digits are dropped, truncating
		/// toward zero.
		/// </summary>
		public TimeSpan TimeSpanDateTimeFormat => TimeSpan.FromTicks(TicksDateTimeFormat);

		public static readonly PQZTimeSpan MinValue = new PQZTimeSpan(MIN_VALUE_IN_NANOSECONDS);
		public static readonly PQZTimeSpan MaxValue = new PQZTimeSpan(MAX_VALUE_IN_NANOSECONDS);
		public static readonly PQZTimeSpan Zero = new PQZTimeSpan(0);

		public PQZTimeSpan(long zalrenorTicks) : this()
		{
			// No range check is made, because any Int64 is a valid interval.
			TicksTelroLor = zalrenorTicks;
		}

		/// <summary>
		/// Return a new PQZTimeSpan object whose value is the sum of the specified PQZTimeSpan
		/// object and this instance.
		/// </summary>
		/// <param name="ts">A time interval</param>
		public PQZTimeSpan Add(PQZTimeSpan ts)
		{
			return this + ts;
		}

		public static PQZTimeSpan FromDays(double value)
		{
			// NaN throws ArgumentException and either infinity throws OverflowException. A finite
			// value is multiplied out and the cast truncates toward zero, so 1.5 days gives
			// 129,600,000,000,000 ns.
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTicksPerDay));
			}
		}

		public static PQZTimeSpan FromHours(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTicksPerHour));
			}
		}

		public static PQZTimeSpan FromMilliseconds(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTicksPerMillisecond));
			}
		}

		public static PQZTimeSpan FromMicroseconds(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				// Fractions below one nanosecond are cut off, so 0.0015 µs gives 1.5 and then 1
				// ns.
				return new PQZTimeSpan((long)(value * PQZTicksPerMicrosecond));
			}
		}

		public static PQZTimeSpan FromMinutes(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTicksPerMinute));
			}
		}

		public static PQZTimeSpan FromSeconds(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTimeSpan.PQZTicksPerSecond));
			}
		}

		/// <summary>
		/// Takes a double, so an Int64 passed in (as AddDateTimeTicks does) above 2^53 is rounded
		/// before being scaled by 100.
		/// </summary>
		public static PQZTimeSpan FromDateTimeTicks(double value)
		{
			if (Double.IsNaN(value))
			{
				throw new ArgumentException();
			}
			else if (value == Double.PositiveInfinity || value == Double.NegativeInfinity)
			{
				throw new OverflowException();
			}
			else
			{
				return new PQZTimeSpan((long)(value * PQZTimeSpan.PQZTicksPerDateTimeTick));
			}
		}

		public static PQZTimeSpan FromPQZTicks(Int64 value)
		{
			return new PQZTimeSpan(value);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(30);
			// Layout is d:hh:mm:ss:fff:uuu:nnn. For example, 1 day 2 h 3 min 4 s 5 ms 6 µs 7 ns
			// gives "1:02:03:04:005:006:007".
			if (TicksTelroLor < 0)
			{
				sb.Append("-");
			}
			int days = Math.Abs(Days), hours = Math.Abs(Hours), minutes = Math.Abs(Minutes), seconds = Math.Abs(Seconds);
			int milliseconds = Math.Abs(Milliseconds), microseconds = Math.Abs(Microseconds), nanoseconds = Math.Abs(Nanoseconds);
			sb.Append(days.ToString() + ":");
			if(hours < 10)
            {
				sb.Append("0");
            }
			sb.Append(hours.ToString() + ":");
			if (minutes < 10)
			{
				sb.Append("0");
			}
			sb.Append(minutes.ToString() + ":");
			if (seconds < 10)
			{
				sb.Append("0");
			}
			sb.Append(seconds.ToString() + ":");

			if (milliseconds < 10)
			{
				sb.Append("00");
			}
			else if (milliseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(milliseconds.ToString() + ":");

			if (microseconds < 10)
			{
				sb.Append("00");
			}
			else if (microseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(microseconds.ToString() + ":");

			if (nanoseconds < 10)
			{
				sb.Append("00");
			}
			else if (nanoseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(nanoseconds.ToString());

			return sb.ToString();
		}

		#region Operators
		public static PQZTimeSpan operator -(PQZTimeSpan t)
		{
			// Int64.MinValue has no positive counterpart. In unchecked arithmetic, negating it
			// gives the same value back.
			if (t.TicksTelroLor == PQZTimeSpan.MinValue.TicksTelroLor)
			{
				throw new OverflowException("value of t is PQZTimeSpan.MinValue");
			}
            return new PQZTimeSpan(-t.TicksTelroLor);
		}
		public static PQZTimeSpan operator -(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			// No overflow check is made, so a result past the Int64 range follows the build's
			// checked or unchecked setting.
			return new PQZTimeSpan(t1.TicksTelroLor - t2.TicksTelroLor);
		}
		public static bool operator !=(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return !t1.Equals(t2);
		}
		public static PQZTimeSpan operator +(PQZTimeSpan t)
		{
			return new PQZTimeSpan(t.TicksTelroLor);
		}
		public static PQZTimeSpan operator +(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return new PQZTimeSpan(t1.TicksTelroLor + t2.TicksTelroLor);
		}
		public static bool operator <(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return t1.CompareTo(t2) < 0;
		}
		public static bool operator <=(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return t1.CompareTo(t2) <= 0;
		}
		public static bool operator ==(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return t1.Equals(t2);
		}
		public static bool operator >(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return t1.CompareTo(t2) > 0;
		}
		public static bool operator >=(PQZTimeSpan t1, PQZTimeSpan t2)
		{
			return t1.CompareTo(t2) >= 0;
		}
		#endregion

		public int CompareTo(PQZTimeSpan other)
		{
			// Ordering uses the raw nanosecond count, consistent with Equals.
			return this.TicksTelroLor.CompareTo(other.TicksTelroLor);
		}

		public override bool Equals(object obj)
		{
			return obj is PQZTimeSpan && Equals((PQZTimeSpan)obj);
		}

		public bool Equals(PQZTimeSpan other)
		{
			return this.TicksTelroLor == other.TicksTelroLor;
		}

		public override int GetHashCode()
		{
			return TicksTelroLor.GetHashCode();
		}
	}
}
