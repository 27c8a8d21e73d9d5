/*
 * Holds power-quality measurements as binary signals keyed by parameter, covering a span of
 * DateTime ticks and a cycle count that follows whichever frequency signal was added. Clone and
 * TrimByTime cut out a window of cycles, using the frequency signal to turn cycles into elapsed
 * time. Join appends a following record signal by signal. Each of these builds a new record
 * through the private constructor, then fills its ticks, cycle count, signals, device and time
 * quality directly. Compress and UnCompress pass their flag on to every signal.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data
{
	/// <summary>
	/// A container for PQ measurable in binary format.
	/// </summary>
	public class PQBinaryRecord : DataRecord
	{
		/// <summary>
		/// Raised by Join; carries the end and start times that failed the check, together with the
		/// allowed gap.
		/// </summary>
		public class BinaryRecordsNotSequentialException : Exception
		{
			public readonly DateTime Time1;
			public readonly DateTime Time2;
			public readonly long MaxTicksGap;
			public BinaryRecordsNotSequentialException(DateTime Time1, DateTime Time2)
			{
				this.Time1 = Time1;
				this.Time2 = Time2;
				MaxTicksGap = MAX_TICKS_GAP_FOR_JOINING;
			}
		}

		public class BinaryParameterMissingException : Exception
		{
			public readonly BinaryParameter Parameter;
			public BinaryParameterMissingException(BinaryParameter Parameter)
			{
				this.Parameter = Parameter;
			}
		}

		public class FrequenctSignalNotAdjustedException : Exception
		{
			public FrequenctSignalNotAdjustedException()
			{
			}
		}


		/// <summary>
		/// DateTime ticks are 100 ns, so 300000 ticks is 30 ms.
		/// </summary>
		private const Int64 MAX_TICKS_GAP_FOR_JOINING = 300000;

		private Dictionary<BinaryParameter, BinarySignal> _Signals;
		private DeviceInfo _Device;

		private Int64 _StartTimeTicks;
		private Int64 _EndTimeTicks;

		private Int64 _StartTimeOffsetTicks;
		private Int64 _EndTimeOffsetTicks;
		private Int32 _NumberOfCycles;
		private long _TenMinutesSync;
        private byte _TimeQuality;

		public PQBinaryRecord(Int64 StartTime, Int64 EndTime, Int32 NumberOfCycles)
		{
			_TenMinutesSync = 0;

			_StartTimeTicks = StartTime;
			_EndTimeTicks = EndTime;
			_NumberOfCycles = NumberOfCycles;

			_Signals = new Dictionary<BinaryParameter, BinarySignal>(9);
		}

		/// <summary>
		/// Used by Clone, Join and TrimByTime, which set the fields they need after construction.
		/// </summary>
		private PQBinaryRecord()
            : this(0, 0, 0)
		{
		}

		/// <summary>
		/// Gets the <see cref="PQBinaryRecord.BinarySignal"/> with the specified prmParamater.
		/// </summary>
		public BinarySignal this[BinaryParameter Paramater]
		{
			get
			{
				// Throws KeyNotFoundException for an absent parameter, unlike GetSignal, which
				// throws SignalNotFoundExcpetion.
				return _Signals[Paramater];
			}
		}

		public BinarySignal GetSignal(BinaryParameter prmParameter)
		{
			if (!_Signals.ContainsKey(prmParameter))
				throw new SignalNotFoundExcpetion(prmParameter.ToString());
			return _Signals[prmParameter];
		}

		/// <summary>
		/// Tries the get signal.
		/// </summary>
		/// <param name="Parameter">The parameter.</param>
		/// <param name="Signal">The signal.</param>
		/// <returns>True if signal is found</returns>
		public bool TryGetSignal<T>(BinaryParameter Parameter, out T Signal)
			where T : BinarySignal
		{
			if (_Signals.ContainsKey(Parameter))
			{
				// Returns true with a null Signal when the stored signal exists but is not a T.
				Signal = _Signals[Parameter] as T;
				return true;
			}
			Signal = null;
			return false;
		}

		public ICollection<BinaryParameter> Parameters
		{
			get
			{
				// Live key collection, so later adds and removes show through it.
				return _Signals.Keys;
			}
		}

		public bool ContainsSignal(BinaryParameter Parameter)
		{
			return _Signals.ContainsKey(Parameter);
		}

		public void AddBinarySignal(BinaryParameter Parameter, BinarySignal Sig)
		{
			if (Sig == null)
				throw new ArgumentNullException("Sig");

			// Dictionary.Add throws ArgumentException for a parameter already present. The cycle
			// count is taken from either frequency signal.
			_Signals.Add(Parameter, Sig);
			if (Parameter == BinaryParameter.Frequency || Parameter == BinaryParameter.FrequencyNotAdjusted)
				_NumberOfCycles = Sig.NumberOfCycles;
		}

		public void RemoveBinarySignal(BinaryParameter Parameter)
		{
			_Signals.Remove(Parameter);
		}

		public PQBinaryRecord Clone(Int32 StartCycle, Int32 NumberOfCycles)
		{
			if (!_Signals.ContainsKey(BinaryParameter.Frequency))
				throw new BinaryParameterMissingException(BinaryParameter.Frequency);

			// Only a duration-adjusted frequency signal is used to turn the skipped cycles into a
			// time offset below.
			if (!((BinaryFrequencySignal)_Signals[BinaryParameter.Frequency]).IsDurationAdjusted)
				throw new FrequenctSignalNotAdjustedException();

			PQBinaryRecord rec = new PQBinaryRecord();
			BinarySignal sig;
			foreach (KeyValuePair<BinaryParameter, BinarySignal> pair in _Signals)
			{
				// StartCycle is 1-based, and every signal is cut to the same window of cycles.
				sig = pair.Value.Clone(StartCycle, NumberOfCycles);
				rec.AddBinarySignal(pair.Key, sig);
			}

			Int64 durationOffset;

			if (StartCycle == 1)
				durationOffset = 0;
			else
			{
				// The offset is the duration of the cycles before the window; StartCycle 4
				// measures cycles 1 to 3.
				BinaryFrequencySignal durationSubtractSignal = _Signals[BinaryParameter.Frequency].Clone(1, StartCycle - 1) as BinaryFrequencySignal;
				durationOffset = durationSubtractSignal.DurationInTicks();
			}

			rec._StartTimeTicks = _StartTimeTicks + durationOffset;
			Int64 durationTicks = ((BinaryFrequencySignal)rec._Signals[BinaryParameter.Frequency]).DurationInTicks();

			rec._EndTimeTicks = rec._StartTimeTicks + durationTicks;

			// The device is cloned here, whereas Join shares the same DeviceInfo reference.
			rec.Device = (DeviceInfo)this.Device.Clone();
            rec._TimeQuality = _TimeQuality;
			return rec;
		}

		public PQBinaryRecord Join(PQBinaryRecord Record)
		{
			if (Record == null)
				throw new ArgumentNullException("Record");

			// Throws only when this record ends more than 30 ms after Record starts. For example,
			// end 1,000,000 and start 600,000 give 400,000 and throw, while a Record starting
			// after this one ends gives a negative difference and passes.
			if (_EndTimeTicks - Record._StartTimeTicks > MAX_TICKS_GAP_FOR_JOINING)
				throw new BinaryRecordsNotSequentialException(new DateTime(_EndTimeTicks), new DateTime(Record._StartTimeTicks));

			PQBinaryRecord newBinaryRecord = new PQBinaryRecord();
			newBinaryRecord._StartTimeTicks = _StartTimeTicks;
			newBinaryRecord._EndTimeTicks = _EndTimeTicks;
			newBinaryRecord._NumberOfCycles = _NumberOfCycles + Record._NumberOfCycles;

			BinarySignal newSig;
			foreach (KeyValuePair<BinaryParameter, BinarySignal> pair in _Signals)
			{
				// Parameters present in only one of the two records are left out of the result.
				if (Record._Signals.ContainsKey(pair.Key))
				{
					newSig = pair.Value.Join(Record._Signals[pair.Key]);
					newBinaryRecord._Signals.Add(pair.Key, newSig);
				}
			}

			newBinaryRecord.Device = this.Device;
            newBinaryRecord._TimeQuality = _TimeQuality;
			return newBinaryRecord;
		}

		public long StartTimeTicks
		{
			get
			{
				return _StartTimeTicks;
			}
		}

		public long StartTimeOffsetTicks
		{
			get
			{
				return _StartTimeOffsetTicks;
			}
			set
			{
				_StartTimeOffsetTicks = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return new DateTime(_StartTimeTicks);
			}
		}

		public long EndTimeTicks
		{
			get
			{
				return _EndTimeTicks;
			}
		}

		public long EndTimeOffsetTicks
		{
			get
			{
				return _EndTimeOffsetTicks;
			}
			set
			{
				_EndTimeOffsetTicks = value;
			}
		}

		public DateTime EndTime
		{
			get
			{
				return new DateTime(_EndTimeTicks);
			}
		}

		public Int32 NumberOfCycles
		{
			get
			{
				return _NumberOfCycles;
			}
		}

		public Int64 DurationTicks
		{
			get
			{
				return _EndTimeTicks - _StartTimeTicks;
			}
		}

		public Dictionary<BinaryParameter, BinarySignal> BinaryData
		{
			get
			{
				// Returns the live dictionary, not a copy.
				return _Signals;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return TimeSpan.FromTicks(DurationTicks);
			}
		}

		public long TenMinutesSync
		{
			get
			{
				return _TenMinutesSync;
			}
			set
			{
				_TenMinutesSync = value;
			}
		}

		public DeviceInfo Device
		{
			get
			{
				return _Device;
			}
			set
			{
				_Device = value;
			}
		}

		public byte TimeQuality
		{
			get
			{
				return _TimeQuality;
			}
			set
			{
				_TimeQuality = value;
			}
		}

		public void Compress(bool DiscardData)
		{
			foreach (BinarySignal sig in _Signals.Values)
			{
				sig.Compress(DiscardData);
			}
		}

		public void UnCompress(bool DiscardCompressedData)
		{
			foreach (BinarySignal sig in _Signals.Values)
			{
				sig.UnCompress(DiscardCompressedData);
			}
		}

		public PQBinaryRecord TrimByTime(long WantedStartTime, long WantedEndTime)
		{
			if (_Signals == null)
				throw new ArgumentNullException("Signals");
			if (_StartTimeTicks >= _EndTimeTicks)
				throw new ArgumentException("SignalsStartTime >= SignalsEndTime");
			if (WantedStartTime >= WantedEndTime)
				throw new ArgumentException("WantedStartTime >= WantedEndTime");
			if (!_Signals.ContainsKey(BinaryParameter.Frequency))
				throw new ArgumentException("Must have a frequency signal for trimming operation.");

			// A record already inside the wanted window is returned as the same instance, not a
			// copy.
			if ((_StartTimeTicks >= WantedStartTime) && (_EndTimeTicks <= WantedEndTime))
			{
				return this;
			}

			Int64 ticksToTrimFromStart = 0;
			Int64 ticksToTrimFromEnd = 0;

			BinaryFrequencySignal freq = (BinaryFrequencySignal)_Signals[BinaryParameter.Frequency];

			int cycleStartTrim = 1;
			int cycleEndTrim = freq.NumberOfCycles;

			// frac is one cycle's period in seconds for the current run of frequency values.
			// CycleVector holds the run lengths, vectorRep indexes the run, and vectorSum counts
			// the cycles taken from it.
			double frac = 1.0 / freq.Values[0];
			double fracBefore = 0;
			double totalTime = 0;
			UInt16 vectorRep = 0;
			UInt16 vectorSum = 0;

			if (WantedStartTime > _StartTimeTicks)
			{
				// Adds one period per cycle until the record start plus elapsed time, converted at
				// 10,000,000 ticks per second, passes WantedStartTime, or until the last cycle is
				// reached.
				while (((_StartTimeTicks + ((long)(totalTime * 10000000))) <= WantedStartTime) && (cycleStartTrim != freq.NumberOfCycles))
				{
					fracBefore = frac;

					if (vectorSum == freq.CycleVector[vectorRep])
					{
						vectorRep++;
						frac = 1.0 / freq.Values[vectorRep];

						vectorSum = 0;
					}
					vectorSum++;

					cycleStartTrim++;
					totalTime += frac;
				}

				// Steps back up to two cycles so the window starts before WantedStartTime.
				// fracBefore is cleared when the second step back is not possible.
				if (cycleStartTrim != 1)
				{
					cycleStartTrim--;
				}
				if (cycleStartTrim != 1)
				{
					cycleStartTrim--;
				}
				else
					fracBefore = 0;
			}
			// Start of the trimmed record: the elapsed time less the last period and the one
			// before it.
			ticksToTrimFromStart = _StartTimeTicks + ((long)((totalTime - frac - fracBefore) * 10000000.0));

			if (WantedEndTime < _EndTimeTicks)
			{
				cycleEndTrim = cycleStartTrim;
				// Continues from the state left by the start search, so totalTime still counts
				// from the record's start.
				while (((_StartTimeTicks + ((long)(totalTime * 10000000))) < WantedEndTime) && (cycleEndTrim != freq.NumberOfCycles))
				{
					if (vectorSum == freq.CycleVector[vectorRep])
					{
						vectorRep++;
						frac = 1.0 / freq.Values[vectorRep];
						vectorSum = 0;
					}
					vectorSum++;
					cycleEndTrim++;
					totalTime += frac;
				}

				// Extends by up to two cycles past WantedEndTime, stopping at the last cycle.
				if (cycleEndTrim != freq.NumberOfCycles)
				{
					cycleEndTrim++;
				}

				if (cycleEndTrim != freq.NumberOfCycles)
				{
					cycleEndTrim++;
				}
			}
			else
			{
				cycleEndTrim = freq.NumberOfCycles;
			}

			// End of the trimmed record: the elapsed time plus one more period.
			ticksToTrimFromEnd = _StartTimeTicks + ((long)((totalTime + frac) * 10000000.0));

			// These lines adjust this record's own start and end ticks; the returned record uses
			// the tick values computed above.
			if (cycleStartTrim > 0)
				_StartTimeTicks += (freq.Duration(1, cycleStartTrim - 1)).Ticks;

			if (cycleEndTrim < freq.NumberOfCycles - 1)
				_EndTimeTicks -= freq.Duration(cycleEndTrim + 1, freq.NumberOfCycles - cycleEndTrim - 1).Ticks;

			Dictionary<BinaryParameter, BinarySignal> dict = new Dictionary<BinaryParameter, BinarySignal>();
			foreach (KeyValuePair<BinaryParameter, BinarySignal> pair in _Signals)
			{
				// The window covers cycleStartTrim through cycleEndTrim inclusive; for example, 3
				// through 7 is 5 cycles.
				dict.Add(pair.Key, pair.Value.Clone(cycleStartTrim, cycleEndTrim - cycleStartTrim + 1));
			}

			PQBinaryRecord Rec = new PQBinaryRecord();
			Rec._StartTimeTicks = ticksToTrimFromStart;
			Rec._EndTimeTicks = ticksToTrimFromEnd;
			Rec._NumberOfCycles = cycleEndTrim - cycleStartTrim + 1;
			Rec.Device = (DeviceInfo)this.Device.Clone();
			Rec._Signals = dict;
            Rec._TimeQuality = this.TimeQuality;
			return Rec;
		}

		public override string ToString()
		{
			DateTime startTime = new DateTime(_StartTimeTicks);
			DateTime endTime = new DateTime(_EndTimeTicks);

			// Shows the time of day only, to the millisecond; the date is not shown.
			string start = startTime.Hour.ToString("D2") +
			":" + startTime.Minute.ToString("D2") +
			":" + startTime.Second.ToString("D2") +
			":" + startTime.Millisecond.ToString("D3");
			string end = endTime.Hour.ToString("D2") +
			":" + endTime.Minute.ToString("D2") +
			":" + endTime.Second.ToString("D2") +
			":" + endTime.Millisecond.ToString("D3");

			return "StartTime: " + start + "  EndTime: " + end;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is PQBinaryRecord))
				return false;
			PQBinaryRecord rec = obj as PQBinaryRecord;
			// Equality depends only on start and end ticks; signals and device are ignored.
			if ((this.StartTimeTicks == rec.StartTimeTicks) && (this.EndTimeTicks == rec.EndTimeTicks))
				return true;
			return false;
		}

		public override int GetHashCode()
		{
			DateTime startTime = new DateTime(_StartTimeTicks);
			DateTime endTime = new DateTime(_EndTimeTicks);

			string start = startTime.Hour.ToString("D2") +
			":" + startTime.Minute.ToString("D2") +
			":" + startTime.Second.ToString("D2") +
			":" + startTime.Millisecond.ToString("D3");
			string end = endTime.Hour.ToString("D2") +
			":" + endTime.Minute.ToString("D2") +
			":" + endTime.Second.ToString("D2") +
			":" + endTime.Millisecond.ToString("D3");
			string blah = "StartTime: " + start + "  EndTime: " + end;
			// Hashes the same text as ToString, so records equal by ticks hash alike, and records
			// with the same times on different days collide.
			return blah.GetHashCode();
		}
	}

}
