using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Node.Common.Data;


namespace FENROBEX.Node.Common.Data
{
	/// <summary>
	/// Holds the mains frequency as runs: _Values[i] is a frequency in hertz held for
	/// _CycleVector[i] consecutive cycles. Before adjustment, the raw data is kept as pairs of
	/// cycle count and encoded frequency.
	/// </summary>
	public class BinaryFrequencySignal : BinarySignal
	{
		public class FrequencySignalNotAdjustedException : Exception
		{
			public FrequencySignalNotAdjustedException()
			{
			}
		}
		
		#region fields
		/// <summary>
		/// Signal cycle counts
		/// </summary>
		private ushort[] _CycleVector;

		/// <summary>
		/// Frequency values
		/// </summary>
		private double[] _Values;

		/// <summary>
		/// Tolerance value in precent
		/// </summary>
		private float _Tolerance;

		/// <summary>
		/// Duration of the signal in seconds, cashed for performance
		/// </summary>
		private double _DurationInSeconds;

		/// <summary>
		/// Original Data of signal if data is not after process
		/// </summary>
		private ushort[] _OriginalData;

		/// <summary>
		/// True if the original data is from the DSP and thus in 2500 format and not in 115 format
		/// </summary>
		private bool _IsOriginalDataDSPTimer;

		/// <summary>
		/// Nominal value of the signal, actually the inverse value.
		/// </summary>
		private float _Nominal;

		/// <summary>
		/// True if duration was adjusted
		/// </summary>
		private bool _IsDurationAdjusted;

		/// <summary>
		/// True if Values is a 64 bit number rather then a 16 bit number
		/// </summary>
		private bool _IsValues64Bit;
		#endregion
		#region Constructors
		/// <summary>
		/// Default ctor
		/// </summary>
		public BinaryFrequencySignal()
		{
			// -1 marks the cycle count as not yet computed, so NumberOfCycles sums CycleVector
			// lazily.
			_NumberOfCycles = -1;
			_Tolerance = float.NaN;
			_Nominal = float.NaN;
			_DurationInSeconds = 0;
			_IsDurationAdjusted = false;
			_IsOriginalDataDSPTimer = false;
			_IsValues64Bit = false;
		}

		/// <summary>
		/// Allocration ctor
		/// </summary>
		/// <param name="Length">Vector length</param>
		public BinaryFrequencySignal(int Length) : this()
		{
			_Values = new double[Length];
			_CycleVector = new ushort[Length];
		}

		/// <summary>
		/// Construct Frequency signal from DSP Messages
		/// </summary>
		/// <param name="Data">DSP Data</param>
		public BinaryFrequencySignal(ushort[] Data) : this()
		{
			_OriginalData = Data;
		}

		/// <summary>
		/// Construct Frequency signal from given values and cycle arrays
		/// </summary>
		/// <param name="Values">Values as doubles</param>
		/// <param name="Cycles">arrays of cycles</param>
		public BinaryFrequencySignal(double[] Values, ushort[] Cycles)
			: this()
		{
			IsValues64Bit = true;
			_Values = Values;
			CycleVector = Cycles;
			NumberOfCycles = 0;
			for (int i = 0; i < Cycles.Length; i++)
			{
				NumberOfCycles += Cycles[i];
			}
		}
		#endregion

		#region properties
		public bool IsValues64Bit
		{
			get { return _IsValues64Bit; }
			set { _IsValues64Bit = value; }
		}

		public bool IsOriginalDataDSPTimer
		{
			get { return _IsOriginalDataDSPTimer; }
			set { _IsOriginalDataDSPTimer = value; }
		}

		/// <summary>
		/// Is the signal/data duration adjusted/adapted to its original values
		/// </summary>
		public bool IsDurationAdjusted
		{
			get { return _IsDurationAdjusted; }
			// The setter ignores the assigned value and always sets true; the flag cannot be
			// cleared through it.
			set { _IsDurationAdjusted = true; }
		}


		public ushort[] OriginalData
		{
			get { return _OriginalData; }
		}

		/// <summary>
		/// Nominal frequency value of this signal. 
		/// Represents the inverse main frequency of the signal originated from the DSP, normaly set to 1/50.
		/// </summary>
		public float Nominal
		{
			get { return _Nominal; }
			set { _Nominal = value; }
		}

		public double[] Values
		{
			get { return _Values; }
			set
			{
				// Resetting the cached duration to zero makes DurationInSeconds recompute it from
				// the new values.
				_DurationInSeconds = 0; //cash must be erased
				_Values = value;
			}
		}

		public float Tolerance
		{
			get { return _Tolerance; }
			set { _Tolerance = value; }
		}

		public ushort[] CycleVector
		{
			get { return _CycleVector; }
			set
			{
				{ _CycleVector = value; _DurationInSeconds = 0; _NumberOfCycles = -1; }
			}
		}
		#endregion

		public override BinarySignal Join(BinarySignal Sig)
		{
			BinaryFrequencySignal R;
			BinaryFrequencySignal S = (BinaryFrequencySignal)Sig;

			// A compressed signal whose arrays were discarded cannot be joined until UnCompress
			// restores them.
			if (_CompressedData != null && _CycleVector == null)
				throw new InvalidOperationException("Must uncompress before join");

			if (S._CompressedData != null && S.CycleVector == null)
				throw new InvalidOperationException("Must uncompress before join");

			// Adjusted and unadjusted signals keep their durations differently, so mixing them is
			// refused.
			if (_IsDurationAdjusted != S.IsDurationAdjusted)
			{
				throw new FrequencySignalNotAdjustedException();
			}

			// When the last frequency of this signal equals the first of S, the two runs are
			// merged into one, e.g. runs (3 at 50.0) and (2 at 50.0) become a single run of 5.
			if (Values[Values.Length - 1] == S.Values[0])
			{
				R = new BinaryFrequencySignal(Values.Length + S.Values.Length - 1);


				Array.Copy(Values, 0, R.Values, 0, Values.Length);
				Array.Copy(CycleVector, 0, R.CycleVector, 0, CycleVector.Length);
				R.CycleVector[CycleVector.Length - 1] += S.CycleVector[0];

				Array.Copy(S.Values, 1, R.Values, Values.Length, S.Values.Length - 1);
				Array.Copy(S.CycleVector, 1, R.CycleVector, CycleVector.Length, S.CycleVector.Length - 1);
			}
			else
			{
				R = new BinaryFrequencySignal(Values.Length + S.Values.Length);

				Array.Copy(Values, 0, R.Values, 0, Values.Length);
				Array.Copy(CycleVector, 0, R.CycleVector, 0, CycleVector.Length);

				Array.Copy(S.Values, 0, R.Values, Values.Length, S.Values.Length);
				Array.Copy(S.CycleVector, 0, R.CycleVector, CycleVector.Length, S.CycleVector.Length);
			}

			// Cycle totals add up whether or not the boundary runs were merged.
			R.NumberOfCycles = NumberOfCycles + S.NumberOfCycles;
			R.Tolerance = Tolerance;
			R._IsDurationAdjusted = _IsDurationAdjusted;
			R.Nominal = Nominal;
			return R;
		}

		/// <summary>
		/// produce a cloned copy
		/// </summary>
		/// <param name="StartCycle"></param>
		/// <param name="NumberOfCycles"></param>
		/// <returns></returns>
		public override BinarySignal Clone(int StartCycle, int NumberOfCycles)
		{
			if (StartCycle < 0 || NumberOfCycles < 0)
				throw new ArgumentOutOfRangeException("StartCycle & NumberOfCycles can't be negative.");

			// The check allows the last requested cycle to equal the total count, so cycle numbers
			// are treated as one-based here.
			if (StartCycle + NumberOfCycles - 1 > this.NumberOfCycles)
				throw new ArgumentOutOfRangeException("StartCycle + NumberOfCycles > NumberOfCycles.");

			BinaryFrequencySignal Sig = new BinaryFrequencySignal();

			double[] Vect;
			ushort[] Cycl;

			SubArrays.SubArray2Record(_Values, _CycleVector, out Vect, out Cycl, StartCycle, NumberOfCycles);

			Sig.Values = Vect;
			Sig.CycleVector = Cycl;
			Sig.Tolerance = _Tolerance;
			Sig._IsDurationAdjusted = _IsDurationAdjusted;
			Sig.NumberOfCycles = NumberOfCycles;
			Sig.Nominal = this.Nominal;
			Sig.IsValues64Bit = this.IsValues64Bit;
			Sig.Paramater = this.Paramater;

			return Sig;
		}

		/// <summary>
		/// Duration of the signal in ticks
		/// </summary>
		/// <returns></returns>
		public long DurationInTicks()
		{
			return (long)(this.DurationInSeconds() * TimeSpan.TicksPerSecond);
		}

		public double DurationInSeconds()
		{
			// An adjusted signal sums count divided by frequency over all runs, e.g. 50 cycles at
			// 50 Hz plus 25 at 50 Hz gives 1.5 s.
			if (_IsDurationAdjusted)
			{
				// Zero means the cache is empty, so a true zero-length signal is recomputed on
				// each call.
				if (_DurationInSeconds == 0)
				{
					double L = 0;
					for (int i = 0; i < _Values.Length; i++)
					{
						L += 1 / _Values[i] * _CycleVector[i];
					}

					_DurationInSeconds = L;
				}
			}
			else
			{
				// for the moment, calculate from original values with ushorts from DSP
				// which are devided by 2500 instead of Nominal

				if (_OriginalData == null)
					throw new NullReferenceException("Original Signal is null");

				double L = 0;
				// The raw data is read as pairs of cycle count and encoded frequency, and must
				// have an even length.
				for (int i = 0; i < _OriginalData.Length; i += 2)
				{
					if (_OriginalData[i + 1] == 0)
						throw new Exception("Frequency signal had a zero frequency entry");

					double Wls = double.NaN;

					if (_IsOriginalDataDSPTimer)
					{
						// For timer data the cycle period is the raw word times Nominal divided by
						// 2500.
						Wls = 1 / (2500.0 / ((double)_OriginalData[i + 1] * _Nominal));
					}
					else
					{
						// Otherwise the frequency is the 115 fixed-point value scaled by Nominal.
						double D = FENROBEX.Server.Common.FENROBEXConverters.Convert115ToDouble(_OriginalData[i + 1]) * _Nominal;
						Wls = 1 / D;
					}

					L += (double)_OriginalData[i] * Wls;
				}
				// The unadjusted duration is recomputed on every call and only written to the
				// cache.
				_DurationInSeconds = L;
			}

			return _DurationInSeconds;
		}

		public double PartDurationInSeconds(int StartCycle, int NumberOfCycles)
		{
			if (NumberOfCycles <= 0)
				return 0;

			int i = 0;
			int L = _CycleVector[i];

			bool Found = false;

			while (!Found)
			{
				// Finds the run holding StartCycle; K is the number of cycles from StartCycle to
				// the end of that run, counting StartCycle itself.
				if (L >= StartCycle)
				{
					Found = true; break;
				}
				i++;
				L += _CycleVector[i];
			}

			ushort K = (ushort)(L - StartCycle + 1);
			double D = 0;

			int C = NumberOfCycles;

			// Takes all of the first run's remaining cycles, or only the requested count if it
			// ends inside that run.
			if (C - K >= 0)
			{
				D += 1 / _Values[i] * K;
				C -= K;
			}
			else
			{
				D += 1 / _Values[i] * C;
				C = 0;
			}

			i++;

			// Whole runs are added until the remaining count ends inside a run.
			while (C > 0)
			{
				if (C - _CycleVector[i] >= 0)
				{
					D += 1 / _Values[i] * _CycleVector[i];
					C -= _CycleVector[i];
					i++;
				}
				else
				{
					D += 1 / _Values[i] * C;
					C = 0;
				}
			}
			return D;
		}

		/// <summary>
		/// Basic function that produces a complete vector of time stamps when each 
		/// cycle starts based on the signal data. 
		/// </summary>
		/// <param name="StartBais">Start of measuring.</param>
		/// <returns></returns>
		public long[] GetTimeLineCycleStart(DateTime StartBais)
		{
			// The capacity comes from the cached cycle count, which is -1 after CycleVector is
			// replaced and throws unless NumberOfCycles is read first.
			List<long> Lst = new List<long>(this.NumberOfCycles);

			long D = 0;
			long CurTime = StartBais.Ticks;

			for (int i = 0; i < _CycleVector.Length; i++)
			{
				//calculate new rate
				D = (long)((1 / _Values[i]) * TimeSpan.TicksPerSecond);

				//apply new rate to all following cycles
				for (int j = 0; j < _CycleVector[i]; j++)
				{
					Lst.Add(CurTime);

					CurTime += D;
				}
			}

			return Lst.ToArray();
		}

		/// <summary>
		/// Same as Function(cycles), just varms the start and end time stamps of each cycle.
		/// </summary>
		/// <param name="StartBais"></param>
		/// <param name="StartVector"></param>
		/// <param name="EndVector"></param>
		public void GetTimeLineCycleStartEnd(long StartBais, out List<long> StartVector, out List<long> EndVector)
		{
			StartVector = null;
			EndVector = null;

			List<long> StrLst = new List<long>(this.NumberOfCycles);
			List<long> EndLst = new List<long>(this.NumberOfCycles);


			long D = 0;
			long CurTime = StartBais;

			for (int i = 0; i < _CycleVector.Length; i++)
			{
				//calculate new rate
				D = (long)((1 / _Values[i]) * TimeSpan.TicksPerSecond);

				//apply new rate to all following cycles
				for (int j = 0; j < _CycleVector[i]; j++)
				{
					StrLst.Add(CurTime);
					// Each cycle ends one tick before the next starts, so neighbouring intervals
					// never overlap.
					CurTime += D - 1;
					EndLst.Add(CurTime);
					CurTime++;
				}
			}
			StartVector = StrLst;
			EndVector = EndLst;
		}

		public long[] GetTimeLineCycleCenter(DateTime StartBais)
		{
			List<long> Lst = new List<long>();

			long D = 0;
			long CurTime = StartBais.Ticks;

			for (int i = 0; i < _CycleVector.Length; i++)
			{
				//calculate new rate
				D = (long)((1 / _Values[i]) * TimeSpan.TicksPerSecond);
				// Center stamps sit half a truncated period after each cycle start.
				long D2 = D / 2;

				//apply new rate to all following cycles
				for (int j = 0; j < _CycleVector[i]; j++)
				{
					Lst.Add(CurTime + D2);
					CurTime += D;
				}
			}

			return Lst.ToArray();
		}

		public void GetTimeLineForWave(long StartBias, int SamplesPerCycle, out List<long> StartVector, out List<long> EndVector)
		{

			StartVector = new List<long>(this.NumberOfCycles * SamplesPerCycle);
			EndVector = new List<long>(this.NumberOfCycles * SamplesPerCycle);

			double D = 0;
			// Time is accumulated in double from StartBias, so the truncation to ticks does not
			// build up from cycle to cycle.
			double Bss = 0;
			long CurTime = StartBias;

			for (int i = 0; i < _CycleVector.Length; i++)
			{
				//calculate cycle size in ticks
				D = (1 / _Values[i]) * TimeSpan.TicksPerSecond;

				//calculate base array based on D
				long[] BaseVect = new long[SamplesPerCycle];

				BaseVect[0] = 0;
				for (int j = 1; j < BaseVect.Length; j++)
				{
					// Sample offsets inside a cycle are evenly spaced fractions of the period,
					// e.g. with 4 samples at 50 Hz they are 0, 50000, 100000 and 150000 ticks.
					BaseVect[j] = (long)(((double)j / (double)SamplesPerCycle) * D);
				}

				// apply to all following cycles
				long[] SetBase = new long[SamplesPerCycle];

				for (int j = 0; j < _CycleVector[i]; j++)
				{
					//apply to all following cycles
					for (int k = 0; k < SamplesPerCycle; k++)
					{
						SetBase[k] = BaseVect[k] + CurTime;
					}

					StartVector.Add(SetBase[0]);
					for (int k = 1; k < SamplesPerCycle; k++)
					{
						StartVector.Add(SetBase[k]);
						// A sample ends one tick before the next sample starts; the last sample
						// ends one tick before the next cycle, added after the loop.
						EndVector.Add(SetBase[k] - 1);
					}

					Bss += D;
					CurTime = StartBias + (long)Bss;
					EndVector.Add(CurTime - 1);
				}
			}
		}
		public long GetCycleDurationInTicks(int CycleNumber)
		{
			// Search for cycle on values
			if (CycleNumber > this.NumberOfCycles)
				throw new ArgumentException("Cycle number is higher than number of cycles");

			int Index = 0;
			int L = _CycleVector[Index];
			// Cycle numbers are one-based here: cycle L is still inside the run whose running
			// total is L.
			while (CycleNumber > L)
			{
				Index++;
				L += _CycleVector[Index];
			}

			return (long)((1 / _Values[Index]) * TimeSpan.TicksPerSecond);
		}

		/// <summary>
		/// Number of cycles in the signal
		/// </summary>
		public int NumberOfCycles
		{
			get
			{
				// -1 means the count is stale and is recomputed by summing the run lengths.
				if (_NumberOfCycles == -1)
				{
					int C = 0, I;
					for (I = 0; I < CycleVector.Length; I++)
					{
						C += CycleVector[I];
					}
					_NumberOfCycles = C;
				}
				return _NumberOfCycles;
			}

			set { _NumberOfCycles = value; }
		}

		/// <summary>
		/// Adjust duration of the signal to be as close to the next second as possible
		/// </summary>
		/// <param name="WantedDurationInSeconds"></param>
		public void AdjustDuration(double WantedDurationInSeconds, bool ClearOriginalData)
		{
			if (_IsDurationAdjusted) return;

			// A signal built from 64-bit values already holds real frequencies and needs no
			// scaling.
			if (IsValues64Bit)
			{
				_IsDurationAdjusted = true;
				return; // already adjusted, duration is ok
			}

			if (_OriginalData == null)
				throw new NullReferenceException("Original Data is null");

			if (_Nominal == 0)
				throw new ArgumentOutOfRangeException("Nominal cant be zero");

			// W is the ratio of the wanted duration to the measured duration; dividing every
			// frequency by W stretches the total duration to the wanted one.
			double W = WantedDurationInSeconds / DurationInSeconds();

			_Values = new double[_OriginalData.Length >> 1];
			_CycleVector = new ushort[_OriginalData.Length >> 1];

			for (int i = 0; i < _Values.Length; i++)
			{
				_CycleVector[i] = (ushort)(_OriginalData[i * 2]);

				if (_IsOriginalDataDSPTimer)
				{
					_Values[i] = (2500.0 / ((double)_OriginalData[i * 2 + 1] * _Nominal)) / W;
				}
				else
				{
					_Values[i] = ((FENROBEX.Server.Common.FENROBEXConverters.Convert115ToDouble(_OriginalData[i * 2 + 1]) * _Nominal)) / W;
				}
			}
			// For timer data Nominal is rewritten afterwards; AdjustDuration returns early on a
			// second call, so this is never applied twice.
			if (IsOriginalDataDSPTimer)
				_Nominal = (float)(1.0 / _Nominal) / 5.0f;

			if (ClearOriginalData) _OriginalData = null;
			_DurationInSeconds = 0;
			_IsDurationAdjusted = true;
		}
		public void AdjustDurationForPQZ(double WantedDurationInSeconds)
		{
			if (_Values == null)
				throw new NullReferenceException(" Values Data is null");
			if (_CycleVector == null)
				throw new NullReferenceException(" CycleVector Data is null");

			// Scales the stored frequencies directly, so the values derived from the original data
			// are lost.
			double W = WantedDurationInSeconds / DurationInSeconds();

			for (int i = 0; i < _Values.Length; i++)
			{
				_Values[i] = _Values[i] / W;
			}
			_DurationInSeconds = 0;
		}

		public override void Compress(bool DiscardData)
		{
			if (_CompressedData == null)
			{
				Enums.CompressionType Cmp = Enums.CompressionType.Zlib;

				List<byte> Vect = new List<byte>();

				// Layout: a 4-byte run count, then every ushort cycle count, then every 8-byte
				// double value, all in machine byte order.
				byte[] Tmp = BitConverter.GetBytes(_Values.Length);

				Vect.Add(Tmp[0]);
				Vect.Add(Tmp[1]);
				Vect.Add(Tmp[2]);
				Vect.Add(Tmp[3]);

				//Save Cycle vector
				for (int i = 0; i < _CycleVector.Length; i++)
				{
					Tmp = BitConverter.GetBytes(_CycleVector[i]);
					Vect.Add(Tmp[0]);
					Vect.Add(Tmp[1]);
				}

				for (int i = 0; i < _Values.Length; i++)
				{
					Tmp = BitConverter.GetBytes(_Values[i]);
					Vect.Add(Tmp[0]);
					Vect.Add(Tmp[1]);
					Vect.Add(Tmp[2]);
					Vect.Add(Tmp[3]);
					Vect.Add(Tmp[4]);
					Vect.Add(Tmp[5]);
					Vect.Add(Tmp[6]);
					Vect.Add(Tmp[7]);
				}

				byte[] RawData = Vect.ToArray();
				byte[] CompressedData = null;

				switch (Cmp)
				{
					case Enums.CompressionType.Uncompressed:
						CompressedData = RawData;
						break;
					case Enums.CompressionType.Zlib:
						CompressedData = Compression.Zlib.ZLibWrapper.Compress(RawData);
						break;
					default:
						throw new NotSupportedException("Compression type " + Cmp.ToString() + " not supported");
				}

				// Two bytes holding the compression type come first so UncompressRawData can pick
				// a decoder.
				byte[] FinalSig = new byte[CompressedData.Length + 2];
				Tmp = BitConverter.GetBytes((ushort)Cmp);
				FinalSig[0] = Tmp[0];
				FinalSig[1] = Tmp[1];

				Array.Copy(CompressedData, 0, FinalSig, 2, CompressedData.Length);
				_CompressedData = FinalSig;
			}

			// Discarding leaves only the compressed bytes; Join refuses such a signal until
			// UnCompress is called.
			if (DiscardData)
			{
				_CycleVector = null;
				_Values = null;
				_OriginalData = null;
			}
		}

		public override void UnCompress(bool DiscardCompressedData)
		{
			if (_CompressedData == null) return;

			UncompressRawData(_CompressedData, false);
			// The stored data is always frequency values, so an uncompressed signal counts as
			// adjusted.
			_IsDurationAdjusted = true;

			if (DiscardCompressedData)
				_CompressedData = null;
		}


		public byte[] GenerateOriginalData()
		{
			// if AdjustDurationForPQZ was called origin values should be damaged!
			// must be generated before scale

			if (_CycleVector.Length != _Values.Length)
				throw new InvalidOperationException();

			// Each record is 10 bytes: a 2-byte cycle count followed by an 8-byte double.
			List<byte> Tmp = new List<byte>(_CycleVector.Length * 10);

			// The header holds the payload length in bytes, not the number of records.
			byte[] Ln = BitConverter.GetBytes(_CycleVector.Length * 10);
			Tmp.AddRange(Ln);

			for (int i = 0; i < _CycleVector.Length; i++)
			{
				byte[] B = BitConverter.GetBytes(_CycleVector[i]);
				Tmp.AddRange(B);

				B = BitConverter.GetBytes(_Values[i]);
				Tmp.AddRange(B);
			}

			return Tmp.ToArray();
		}

		#region Helpers
		private void UncompressRawData(byte[] CompressedBinary, bool EndianSwitch)
		{
			Enums.CompressionType CmpType = (Enums.CompressionType)BitConverter.ToUInt16(CompressedBinary, 0);

			byte[] RawBinary = null;

			switch (CmpType)
			{
				case Enums.CompressionType.Uncompressed:
					RawBinary = new byte[CompressedBinary.Length - sizeof(ushort)];
					System.Array.Copy(CompressedBinary, sizeof(ushort), RawBinary, 0, RawBinary.Length);
					break;
				case Enums.CompressionType.Zlib:
					RawBinary = Compression.Zlib.ZLibWrapper.Uncompress(CompressedBinary, sizeof(ushort));
					break;
				default:
					throw new NotSupportedException();
			}

			int i = 0;

			int Length = BitConverter.ToInt32(RawBinary, i);
			i += sizeof(int);

			// The loop body reads the whole record in one pass, so a well-formed buffer ends the
			// loop after one iteration.
			while (i < RawBinary.Length)
			{
				// Read cycle
				_CycleVector = new ushort[Length];
				for (int j = 0; j < Length; j++)
				{
					_CycleVector[j] = BitConverter.ToUInt16(RawBinary, i);
					i += 2;
				}

				_Values = new double[Length];
				for (int j = 0; j < Length; j++)
				{
					_Values[j] = BitConverter.ToDouble(RawBinary, i);
					i += 8;
				}
			}
		}
		#endregion
	}
}
