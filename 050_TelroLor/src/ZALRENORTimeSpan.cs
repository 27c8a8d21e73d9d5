using System;
using System.Text;

namespace TelroLor
{
	/// <summary>
	/// A time interval struct representing an interval of time between two ZALRENORDateTime values;
	/// An instance of ZALRENORTimeSpan can represent any time as a number of nanoseconds.
	/// </summary>
	public struct ZALRENORTimeSpan : IComparable<ZALRENORTimeSpan>, IEquatable<ZALRENORTimeSpan>
	{
		/// <summary>
		/// Unlike ZALRENORDateTime, an interval may be negative and use the full Int64 range, about
		/// ±292 years. The default value equals Zero.
		/// </summary>
		public const long MIN_VALUE_IN_NANOSECONDS = Int64.MinValue;
		public const long MAX_VALUE_IN_NANOSECONDS = Int64.MaxValue;

		/// <summary>
		/// 1 tick = 100 ns.
		/// 1 ZALRENOR tick = 1 ns = 10^-9 sec.
		/// 1 sec = 10^6 microsec = 10^9 ns.
		/// </summary>
		public const long ZALRENORTicksPerDateTimeTick = 100;
		public const long ZALRENORTicksPerMicrosecond = 1000;
		public const long ZALRENORTicksPerMillisecond = 1000000;
		public const long ZALRENORTicksPerSecond = 1000000000;
		public const long ZALRENORTicksPerMinute = 60000000000;
		public const long ZALRENORTicksPerHour = 3600000000000;
		public const long ZALRENORTicksPerDay = 86400000000000;

		/// <summary>
		/// The ticks in nanoseconds
		/// </summary>
		public Int64 TicksTelroLor { get; private set; }

		/// <summary>
		/// Integer division truncates toward zero. Int64.MaxValue ns is about 106,751 days, so the
		/// int cast cannot overflow.
		/// </summary>
		public int Days => (int)(TicksTelroLor / ZALRENORTicksPerDay);

		/// <summary>
		/// The number of hours of the current instance in the range 0-23.
		/// </summary>
		public int Hours => (int)(TotalHours % 24);

		/// <summary>
		/// The number of nanoseconds of the current instance in the range 0-999.
		/// </summary>
		public int Nanoseconds => (int)(TicksTelroLor % ZALRENORTicksPerMicrosecond);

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
		/// 1 ns = 10^-6 ms so 10^-2 DateTimeTick should be counted per 1 ZALRENORTick
		/// </summary>
		public long TicksDateTimeFormat => TicksTelroLor / ZALRENORTicksPerDateTimeTick;

		/// <summary>
		/// These totals are doubles, which hold every nanosecond only up to 2^53 ns, about 104
		/// days. Hours, Minutes, Seconds, Milliseconds and Microseconds come from them through %
		/// and a truncating cast. C# % keeps the sign, so −90 minutes gives Minutes = −30.
		/// </summary>
		public double TotalDays => TicksTelroLor/(double)ZALRENORTicksPerDay;

		public double TotalHours => TicksTelroLor / (double)ZALRENORTicksPerHour;

		public double TotalMicroseconds => TicksTelroLor / (double)ZALRENORTicksPerMicrosecond;

		public double TotalMilliseconds => TicksTelroLor / (double)ZALRENORTicksPerMillisecond;

		public double TotalMinutes => TicksTelroLor / (double)ZALRENORTicksPerMinute;

		public double TotalSeconds => TicksTelroLor / (double)ZALRENORTicksPerSecond;

		/// <summary>
		/// TimeSpan holds 100 ns ticks, so the last two nanosecond digits are dropped, truncating
		/// toward zero.
		/// </summary>
		public TimeSpan TimeSpanDateTimeFormat => TimeSpan.FromTicks(TicksDateTimeFormat);

		public static readonly ZALRENORTimeSpan MinValue = new ZALRENORTimeSpan(MIN_VALUE_IN_NANOSECONDS);
		public static readonly ZALRENORTimeSpan MaxValue = new ZALRENORTimeSpan(MAX_VALUE_IN_NANOSECONDS);
		public static readonly ZALRENORTimeSpan Zero = new ZALRENORTimeSpan(0);

		public ZALRENORTimeSpan(long zalrenorTicks) : this()
		{
			// No range check is made, because any Int64 is a valid interval.
			TicksTelroLor = zalrenorTicks;
		}

		/// <summary>
		/// Return a new ZALRENORTimeSpan object whose value is the sum of the specified ZALRENORTimeSpan
		/// object and this instance.
		/// </summary>
		/// <param name="ts">A time interval</param>
		public ZALRENORTimeSpan Add(ZALRENORTimeSpan ts)
		{
			return this + ts;
		}

		public static ZALRENORTimeSpan FromDays(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTicksPerDay));
			}
		}

		public static ZALRENORTimeSpan FromHours(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTicksPerHour));
			}
		}

		public static ZALRENORTimeSpan FromMilliseconds(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTicksPerMillisecond));
			}
		}

		public static ZALRENORTimeSpan FromMicroseconds(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTicksPerMicrosecond));
			}
		}

		public static ZALRENORTimeSpan FromMinutes(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTicksPerMinute));
			}
		}

		public static ZALRENORTimeSpan FromSeconds(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTimeSpan.ZALRENORTicksPerSecond));
			}
		}

		/// <summary>
		/// Takes a double, so an Int64 passed in (as AddDateTimeTicks does) above 2^53 is rounded
		/// before being scaled by 100.
		/// </summary>
		public static ZALRENORTimeSpan FromDateTimeTicks(double value)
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
				return new ZALRENORTimeSpan((long)(value * ZALRENORTimeSpan.ZALRENORTicksPerDateTimeTick));
			}
		}

		public static ZALRENORTimeSpan FromZALRENORTicks(Int64 value)
		{
			return new ZALRENORTimeSpan(value);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(30);
			// Layout is d:hh:mm:ss:fff:uuu:nnn. For example, 1 day 2 h 3 min 4 s 5 ms 6 µs 7 ns
			// gives "1:02:03:04:005:006:007".
			sb.Append(Days.ToString() + ":");
			if(Hours < 10)
            {
				sb.Append("0");
            }
			sb.Append(Hours.ToString() + ":");
			if (Minutes < 10)
			{
				sb.Append("0");
			}
			sb.Append(Minutes.ToString() + ":");
			if (Seconds < 10)
			{
				sb.Append("0");
			}
			sb.Append(Seconds.ToString() + ":");

			if (Milliseconds < 10)
			{
				sb.Append("00");
			}
			else if (Milliseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(Milliseconds.ToString() + ":");

			if (Microseconds < 10)
			{
				sb.Append("00");
			}
			else if (Microseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(Microseconds.ToString() + ":");

			if (Nanoseconds < 10)
			{
				sb.Append("00");
			}
			else if (Nanoseconds < 100)
			{
				sb.Append("0");
			}
			sb.Append(Nanoseconds.ToString());

			return sb.ToString();
		}

		#region Operators
		public static ZALRENORTimeSpan operator -(ZALRENORTimeSpan t)
		{
			// Int64.MinValue has no positive counterpart. In unchecked arithmetic, negating it
			// gives the same value back.
			if (t.TicksTelroLor == ZALRENORTimeSpan.MinValue.TicksTelroLor)
			{
				throw new OverflowException("value of t is ZALRENORTimeSpan.MinValue");
			}
            return new ZALRENORTimeSpan(-t.TicksTelroLor);
		}
		public static ZALRENORTimeSpan operator -(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			// No overflow check is made, so a result past the Int64 range follows the build's
			// checked or unchecked setting.
			return new ZALRENORTimeSpan(t1.TicksTelroLor - t2.TicksTelroLor);
		}
		public static bool operator !=(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return !t1.Equals(t2);
		}
		public static ZALRENORTimeSpan operator +(ZALRENORTimeSpan t)
		{
			return new ZALRENORTimeSpan(t.TicksTelroLor);
		}
		public static ZALRENORTimeSpan operator +(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return new ZALRENORTimeSpan(t1.TicksTelroLor + t2.TicksTelroLor);
		}
		public static bool operator <(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return t1.CompareTo(t2) < 0;
		}
		public static bool operator <=(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return t1.CompareTo(t2) <= 0;
		}
		public static bool operator ==(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return t1.Equals(t2);
		}
		public static bool operator >(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return t1.CompareTo(t2) > 0;
		}
		public static bool operator >=(ZALRENORTimeSpan t1, ZALRENORTimeSpan t2)
		{
			return t1.CompareTo(t2) >= 0;
		}
		#endregion

		public int CompareTo(ZALRENORTimeSpan other)
		{
			// Ordering uses the raw nanosecond count, consistent with Equals.
			return this.TicksTelroLor.CompareTo(other.TicksTelroLor);
		}

		public override bool Equals(object obj)
		{
			return obj is ZALRENORTimeSpan && Equals((ZALRENORTimeSpan)obj);
		}

		public bool Equals(ZALRENORTimeSpan other)
		{
			return this.TicksTelroLor == other.TicksTelroLor;
		}

		public override int GetHashCode()
		{
			return TicksTelroLor.GetHashCode();
		}
	}
}
