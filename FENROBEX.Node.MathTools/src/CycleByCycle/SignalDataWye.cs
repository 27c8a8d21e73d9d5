using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;

using SummaryMode1 = FENROBEX.Node.MathTools.CycleByCycle.SummaryDataHarmonic.SummaryMode;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
	/// <summary>
	/// This class provide ASC capabilities in 3 phase topologies
	/// </summary>
	public sealed class SignalDataWye : SignalDataBase
	{
		#region Private Members

		private BinaryCurrentVoltageSignal _Signal;
		private bool _IsHarmonicCycleChanged;
		private int _CurrentCycle;
		private SignalDataFrequency _FrequencyData;


		private Harmonic[] _ActiveHarmonicHelper;		// List of relevant harmonics (for performance optimization)
		private int[] _ActiveHarmonicList;				// List of all existin harmonics from original array of harmonics
		private double _ChunkDuration;					// Duration of the whole chunk
		private double[] _DurationVector;				// Duration Vector of each cycle in the chunk (1 in 60 Hz, 1.2 in 50 Hz)

		private Dictionary<int, double[]> _HarmonicsRMSVecotr;
		private Dictionary<int, double> _HarmonicsRMSSumTimeDuration;
		private Dictionary<int, double> _HarmonicsRMSMaxValue;
		private Dictionary<int, double> _HarmonicsRMSMinValue;

		private Dictionary<int, double[]> _HarmonicsRMSPercVecotr;
		private Dictionary<int, double> _HarmonicsRMSPercSumTimeDuration;
		private Dictionary<int, double> _HarmonicsRMSPercMaxValue;
		private Dictionary<int, double> _HarmonicsRMSPercMinValue;
		#endregion Private Members

		#region Constructor

		/// <summary>
		/// Constructor for SignalDataWye
		/// </summary>
		/// <param name="Signal">The active signal</param>	
		/// <param name="Frequency">The active frequency signal</param>
		/// <param name="Topology">The nsignal's Topology</param>
		/// <param name="SignalStartTime">A signal file start time in ticks</param>
		/// <param name="SignalEndTime">A signal file end time in ticks</param>
		public SignalDataWye(BinaryCurrentVoltageSignal Signal, SignalDataFrequency Frequency, NetworkTopology Topology, long SignalStartTime, long SignalEndTime)
			: base(Signal.HarmonicsList, Frequency.FrequencyNomial, Topology, SignalStartTime, SignalEndTime)
		{
			_Signal					= Signal;
			_NominalDouble			= Signal.NominalDouble;
			_Factor					= _Signal.Factor;
			_IsHarmonicCycleChanged	= true;
			_CurrentCycle			= 0;
			_FrequencyData			= Frequency;

			// Records the positions of DC, the fundamental, the first harmonic above 1 and the
			// first above DC. It also loads the first triple of each present harmonic as the
			// starting real and imaginary parts.
			for (int i = 0, iLen = _HarmonicList.Length; i < iLen; ++i)
			{
				//if is DC
				if (_HarmonicList[i] == 0)
					_IndexOfDC = i;
				if (_HarmonicList[i] == 1)
					_IndexOfFirstHarmonic = i;
				// Only the first match is kept. Once the field is no longer -1, later harmonics
				// are skipped.
				if (_HarmonicList[i] != 0 && _HarmonicList[i] != 1 && _IndexOfFirstHarmonicGreaterThanOne == -1)
					_IndexOfFirstHarmonicGreaterThanOne = i;
				if (_HarmonicList[i] != 0 && _IndexOfFirstHarmonicGreaterThanDC == -1)
					_IndexOfFirstHarmonicGreaterThanDC = i;

				if (_Signal.HarmonicExists(_HarmonicList[i]))
				{
					ushort[] data = _Signal.GetHarmonic(_HarmonicList[i]).Data;
					// data[0] is the first run's cycle count; data[1] and data[2] are its real and
					// imaginary parts.
					_Real[i] = (FENROBEXConverters.Convert511ToDouble(data[1]) * _Factor);
					_Image[i] = (FENROBEXConverters.Convert511ToDouble(data[2]) * _Factor);
				}
			}

			// Fresh dictionaries for each signal. CalculateHarmonics fills them with Add, keyed by
			// harmonic number.
			_HarmonicsRMSVecotr				= new Dictionary<int, double[]>();
			_HarmonicsRMSSumTimeDuration	= new Dictionary<int, double>();
			_HarmonicsRMSMinValue			= new Dictionary<int, double>();
			_HarmonicsRMSMaxValue			= new Dictionary<int, double>();

			_HarmonicsRMSPercVecotr			= new Dictionary<int, double[]>();
			_HarmonicsRMSPercSumTimeDuration= new Dictionary<int, double>();
			_HarmonicsRMSPercMinValue		= new Dictionary<int, double>();
			_HarmonicsRMSPercMaxValue		= new Dictionary<int, double>();


			// Must come after _Signal is set, since it asks the signal for each listed harmonic.
			InitializeActiveHarmonicsOptimization();
		}

		#endregion Constructor

		#region SignalDataBase Members

		/// <summary>
		/// Advance one cycle in all the waveform harmonics
		/// </summary>
		public override unsafe void NextCycle()
		{

			//NOTE:: if (Signal.Factor == 1) Performance Optimization
			//This branch is for optimize performance against the disability to convert double to double through the FENROBEXConvertes class, because 
			//it is being passed by "ref"
			if (_Factor == 1)
			{
				// Set again below whenever any harmonic steps into a new run in this cycle.
				_IsHarmonicCycleChanged = false;

				//Performance Optimization: Use of "fixed" instead of "_Counter[i]" for more perofrmance
				//Performance Optimization: Holding RealImaginry[] index in order to avoid: "rI#["+(index++).ToString()+"]"
				fixed (int* _counter = _Counter, _index = _Index)
				{
					for (int i = 0; i < _ActiveHarmonicList.Length; ++i)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[i];

						// _counter holds how many cycles of the current run are already used. Once
						// it reaches the run length, the next triple takes over.
						if (_counter[i] >= currHarmonic.Data[_index[i]])// when the cursor reached the harmonic end
						{
							_IsHarmonicCycleChanged = true;
							// Set to 1, not 0, because the cycle being entered is the first one of
							// the new run.
							_counter[i] = 1;
							_index[i] += 3;//it is an array of [[cyclesAmount], real,imaginary]

							// _index[i] points at the count of the current triple, so the real
							// part sits at +1 and the imaginary part at +2. Factor is 1 in this
							// branch, so the scaling is left out.
							_Real[i] = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[_index[i] + 1]);
							_Image[i] = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[_index[i] + 2]);
						}
						else
							_counter[i]++;
					}
				}
				_CurrentCycle++;
				if (_IsHarmonicCycleChanged)//Performance optimization
					InvalidateComputedParameters();
				// The frequency data keeps its own cycle position and is moved only while it lags
				// this one, so both stay on the same cycle.
				if (_FrequencyData.CurrentCycle < _CurrentCycle)// update frequency if matching
					_FrequencyData.NextCycle();
			}
			//Full flexibility for converting 5.11 to Double
			else
			{
				_IsHarmonicCycleChanged = false;

				//Performance Optimization: Use of "fixed" instead of "_Counter[i]" for more perofrmance
				//Performance Optimization: Holding RealImaginry[] index in order to avoid: "rI#["+(index++).ToString()+"]"
				fixed (int* _counter = _Counter, _index = _Index)
				{
					for (int i = 0; i < _ActiveHarmonicList.Length; ++i)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[i];

						if (_counter[i] >= currHarmonic.Data[_index[i]])// when the cursor reached the harmonic end
						{
							_IsHarmonicCycleChanged = true;
							_counter[i] = 1;
							_index[i] += 3;//it is an array of [[cyclesAmount], real,imaginary]

							// Same stepping as the branch above, with values scaled by _Factor.
							_Real[i] = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[_index[i] + 1]) * _Factor;
							_Image[i] = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[_index[i] + 2]) * _Factor;
						}
						else
							_counter[i]++;
					}
				}
				_CurrentCycle++;
				if (_IsHarmonicCycleChanged)//Performance optimization
					InvalidateComputedParameters();
				if (_FrequencyData.CurrentCycle < _CurrentCycle)// update frequency if matching
					_FrequencyData.NextCycle();
			}
		}

		/// <summary>
		/// Indicates to the caller if this waveform active signal is in its first cycle
		/// </summary>
		public override bool IsFirstCycle
		{
			get { return _CurrentCycle == 0; }
		}

		/// <summary>
		/// Indicates to the caller if this waveform active signal is in its last cycle
		/// </summary>
		public override bool IsLastCycle
		{
			// _CurrentCycle is zero-based, so the last cycle is NumberOfCycles - 1.
			get { return _CurrentCycle == NumberOfCycles - 1; }
		}

		/// <summary>
		/// Voltage or Current, determines this waveform signal's type
		/// </summary>
		public override VoltageCurrent VoltageCurrent
		{
			get 
			{
				if (_Signal is BinaryVoltageSignal) 
					return VoltageCurrent.Voltage;
				if (_Signal is BinaryCurrentSignal) 
					return VoltageCurrent.Current; 
				// Any other signal subclass is rejected.
				throw new Exception("So what are you ?");			
			}
		}

		/// <summary>
		/// Indicated weather the harmonics properties were changed at the current position
		/// </summary>
		public override bool IsHarmonicCycleChanged
		{
			get { return _IsHarmonicCycleChanged; }
		}

		/// <summary>
		/// Indicated weather the frequency property was changed at the current position
		/// </summary>
		public override bool IsFrequencyCycleChanged
		{
			get { return _FrequencyData.IsFrequencyChanged; }
		}

		/// <summary>
		/// Returns the index of the current cycle in the chunk
		/// </summary>
		public override int CurrentCycle
		{
			get { return _CurrentCycle; }
		}

		/// <summary>
		/// Returns the amount of the cycles in this signal file
		/// </summary>
		public override int NumberOfCycles
		{
			get { return _Signal.NumberOfCycles; }
		}

		/// <summary>
		/// Returns a reference to the signal frequency object
		/// </summary>
		public SignalDataFrequency FrequencyData
		{
			get { return _FrequencyData; }
		}

		/// <summary>
		/// Gets the frequency of the current cycle
		/// </summary>
		public override double Frequency
		{
			get { return _FrequencyData.CurrentCycleFrequency; }
		}

		/// <summary>
		/// Gets the duration of the current cycle in terms of frequency
		/// </summary>
		public override double CycleDuration
		{
			get { return _FrequencyData.CurrentCycleDuration; }
		}

		/// <summary>
		/// Descriptor for performance optimisation
		/// </summary>
		public Harmonic[] ActiveHarmonicHelper
		{
			get { return _ActiveHarmonicHelper; }
		}

		/// <summary>
		/// Resets all internals of this class, should be called before any of the other reset procedures because it calls InitializeHarmonicMember(),InitializeSignals()
		/// </summary>
		public override void Reset()
		{
			// Clears this class before base.Reset. Afterwards the dictionaries and the signal are
			// null, so InitializeData must run before NextCycle or CalculateHarmonics.
			InitializeHarmonicMember();
			InitializeSignals();
			base.Reset();
		}

		#endregion SignalDataBase Members

		#region SignalDataWye Helper Members

		/// <summary>
		/// This function is used to initli
		/// </summary>
		/// <param name="Signal">The signal to be recorded in this class</param>
		/// <param name="Frequency">The frequency object from the signal file</param>
		/// <param name="SignalStartTime">A signal file start time in ticks</param>
		/// <param name="SignalEndTime">A signal file end time in ticks</param>
		public void InitializeData(BinaryCurrentVoltageSignal Signal, SignalDataFrequency Frequency, long SignalStartTime, long SignalEndTime)
		{
			base.InitializeData(Signal.HarmonicsList, Frequency.FrequencyNomial, SignalStartTime, SignalEndTime);

			// Same setup as the constructor, so an instance can be reused for another signal.
			_Signal = Signal;
			_NominalDouble = Signal.NominalDouble;
			_Factor = _Signal.Factor;
			_IsHarmonicCycleChanged = true;
			_CurrentCycle = 0;
			_FrequencyData = Frequency;
			
			for (int i = 0, iLen = _HarmonicList.Length; i < iLen; ++i)
			{
				//if is DC
				if (_HarmonicList[i] == 0)
					_IndexOfDC = i;
				if (_HarmonicList[i] == 1)
					_IndexOfFirstHarmonic = i;
				if (_HarmonicList[i] != 0 && _HarmonicList[i] != 1 && _IndexOfFirstHarmonicGreaterThanOne == -1)
					_IndexOfFirstHarmonicGreaterThanOne = i;
				if (_HarmonicList[i] != 0 && _IndexOfFirstHarmonicGreaterThanDC == -1)
					_IndexOfFirstHarmonicGreaterThanDC = i;

				if (_Signal.HarmonicExists(_HarmonicList[i]))
				{
					ushort[] data = _Signal.GetHarmonic(_HarmonicList[i]).Data;
					_Real[i] = (FENROBEXConverters.Convert511ToDouble(data[1]) * _Factor);
					_Image[i] = (FENROBEXConverters.Convert511ToDouble(data[2]) * _Factor);
				}
			}

			_HarmonicsRMSVecotr = new Dictionary<int, double[]>();
			_HarmonicsRMSSumTimeDuration = new Dictionary<int, double>();
			_HarmonicsRMSMinValue = new Dictionary<int, double>();
			_HarmonicsRMSMaxValue = new Dictionary<int, double>();

			_HarmonicsRMSPercVecotr = new Dictionary<int, double[]>();
			_HarmonicsRMSPercSumTimeDuration = new Dictionary<int, double>();
			_HarmonicsRMSPercMinValue = new Dictionary<int, double>();
			_HarmonicsRMSPercMaxValue = new Dictionary<int, double>();


			InitializeActiveHarmonicsOptimization();
		}

		/// <summary>
		/// Builds parallel arrays of the listed harmonics that exist in the signal, in
		/// _HarmonicList order. The harmonic objects go to _ActiveHarmonicHelper and their numbers
		/// to _ActiveHarmonicList. NextCycle loops over these only.
		/// </summary>
		private void InitializeActiveHarmonicsOptimization()
		{
			List<Harmonic> activeHarmonic = new List<Harmonic>();
			List<int> activeHarmonicHelper = new List<int>();

			for (int i = 0; i < _HarmonicList.Length; ++i)
			{
				Harmonic hrm;
				if (_Signal.TryGetHarmonic(_HarmonicList[i], out hrm))
				{
					activeHarmonic.Add(hrm);
					activeHarmonicHelper.Add(_HarmonicList[i]);
				}
			}
			_ActiveHarmonicHelper = activeHarmonic.ToArray();
			_ActiveHarmonicList = activeHarmonicHelper.ToArray();
		}

		/// <summary>
		/// Clearifies all resources of this class
		/// </summary>
		public void InitializeHarmonicMember()
		{
			_HarmonicsRMSVecotr					= null;
			_HarmonicsRMSSumTimeDuration		= null;
			_HarmonicsRMSMaxValue				= null;
			_HarmonicsRMSMinValue				= null;

			_HarmonicsRMSPercVecotr				= null;
			_HarmonicsRMSPercSumTimeDuration	= null;
			_HarmonicsRMSPercMaxValue			= null;
			_HarmonicsRMSPercMinValue			= null;
		}

		/// <summary>
		/// Clearifies all resources of this class
		/// </summary>
		public void InitializeSignals()
		{
			_Signal						= null;
			_IsHarmonicCycleChanged		= false;
			_CurrentCycle				= 0;
			_FrequencyData				= null;
			_ActiveHarmonicHelper		= null;
			_ActiveHarmonicList			= null;
			_ChunkDuration				= 0;
			_DurationVector				= null;
		}

		#endregion SignalDataWye Helper Members

		#region ASA Members

		#region calculation Harmonics
		/// <summary>
		/// The main function of the class, calculating harmonics from the active signal
		/// Calculation is being made according to the option list: OPR.4.5.	Events (harmonic)
		/// </summary>
		/// <param name="IsBinaryState">Indicates weather we are on the binary state</param>
		public override void CalculateHarmonics(bool IsBinaryState)
		{
			bool doNonPrecRMS = _DoHarmonicRMS || _DoHarmonicRMSAll;
			bool doPercInRMS = _DoHarmonicPrecentageRMS || _DoHarmonicPrecentageRMSAll;

			// Nothing is requested, so the dictionaries keep whatever an earlier call left in
			// them.
			if (!doNonPrecRMS && !doPercInRMS)
				return;

			// Empties the RMS and percentage dictionaries so the Add calls below do not throw on
			// keys left by an earlier chunk.
			InitializeHarmonicsValues();
			// Rewinds the frequency data so the walk below starts at cycle 0. Afterwards it is
			// left on the last cycle.
			_FrequencyData.ResetValues();

			// Cycle durations are collected once, up front, because the loops below index them by
			// absolute cycle, not by run.
			_DurationVector = new double[NumberOfCycles];
			_ChunkDuration = 0;

			_DurationVector[0] = _FrequencyData.CurrentCycleDuration;
			_ChunkDuration += _DurationVector[0];
			for (int i = 1; i < NumberOfCycles; ++i)
			{
				_FrequencyData.NextCycle();
				_DurationVector[i] = _FrequencyData.CurrentCycleDuration;
				_ChunkDuration += _FrequencyData.CurrentCycleDuration;
			}


			// The branches are: RMS and percentage with a fundamental; both without a fundamental,
			// where percentages are NaN; RMS only; percentage only with a fundamental; percentage
			// only without a fundamental, where everything is NaN.
			if (doNonPrecRMS && doPercInRMS != false && _IndexOfFirstHarmonic != -1 )
			{
				#region Non Naive Calculation w/ RMS
				//DC
				if (_IndexOfDC != -1)
				{
					Harmonic currHarmonic = _ActiveHarmonicHelper[_IndexOfDC];

					int active = 0;
					double[] outVector = null;
					// Per-cycle vectors are built only in binary state. Otherwise null is stored,
					// and only min, max and the weighted sum are kept.
					if (IsBinaryState)
						outVector = new double[currHarmonic.Cycles];

					// Sentinels. If Data holds no triples they are stored unchanged.
					double max = double.MinValue;
					double min = double.MaxValue;
					double durationTimesRMSSquare = 0;
					// Data is run-length coded as triples [cycle count, real, imaginary]. One RMS
					// is computed per triple and spread over that triple's cycles.
					for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
					{
						double currDuration = 0;

						double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
						double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

						val *= val;
						refVal *= refVal;
						// DC takes the root of half the squared sum. Example: real 0.6 and
						// imaginary 0.8 give about 0.707 × nominal.
						double rms = Math.Sqrt((val + refVal) / 2) * _NominalDouble;

						// The run fills one slot per cycle and adds each cycle's own duration,
						// since durations follow the measured frequency.
						for (int j = currHarmonic.Data[i]; j > 0; --j)
						{
							if (IsBinaryState)
								outVector[active] = rms;
							currDuration += _DurationVector[active];

							++active;
						}

						//Min
						if (rms < min)
							min = rms;
						//Max
						if (rms > max)
							max = rms;
						//Duration the sum of(T*RMS^2)
						durationTimesRMSSquare += (rms * rms * currDuration);
					}

					_HarmonicsRMSVecotr.Add(0, outVector);
					_HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
					_HarmonicsRMSMinValue.Add(0, min);
					_HarmonicsRMSMaxValue.Add(0, max);
				}

				//RMSh1
				List<double> aggreegetHarmonicOne			= null;
				List<int> aggreegetHarmonicOneCyclesCount	= null;
				if (_IndexOfFirstHarmonic != -1)
				{
					Harmonic currHarmonic = _ActiveHarmonicHelper[_IndexOfFirstHarmonic];

					int active = 0;
					double[] outVector = null;
					if (IsBinaryState)
						outVector = new double[currHarmonic.Cycles];

					double max = double.MinValue;
					double min = double.MaxValue;
					double durationTimesRMSSquare = 0;

					// Capacity is the number of triples, one entry per run.
					aggreegetHarmonicOne	= new List<double>(currHarmonic.Data.Length / 3);
					aggreegetHarmonicOneCyclesCount	= new List<int>(currHarmonic.Data.Length / 3);

					for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
					{
						double currDuration = 0;

						double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
						double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

						val *= val;
						refVal *= refVal;
						// Harmonic RMS from the real and imaginary parts, scaled by the nominal
						// value. Example: real 0.6 and imaginary 0.8 give 1.0 × nominal.
						double rms = Math.Sqrt(val + refVal) * _NominalDouble;

						//add RMS for RRMS calucaltion
						aggreegetHarmonicOne.Add(rms);
						int currSectionLen = currHarmonic.Data[i];
						aggreegetHarmonicOneCyclesCount.Add(currSectionLen);

						for (int j = currSectionLen; j > 0; --j)
						{
							if (IsBinaryState)
								outVector[active] = rms;
							currDuration += _DurationVector[active];

							++active;
						}

						//Min
						if (rms < min)
							min = rms;
						//Max
						if (rms > max)
							max = rms;
						//Duration the sum of(T*RMS^2)
						durationTimesRMSSquare += (rms * rms * currDuration);
					}

					_HarmonicsRMSVecotr.Add(1, outVector);
					_HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
					_HarmonicsRMSMinValue.Add(1, min);
					_HarmonicsRMSMaxValue.Add(1, max);
				}

				//RRMSh
				if (IndexOfFirstHarmonicGreaterThanOne != -1)
				{
					for (int j = IndexOfFirstHarmonicGreaterThanOne; j < _ActiveHarmonicList.Length; ++j)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[j];

						int active = 0;

						int i = 0;										// Harmonic index
						int k = 0;										// HarmonicH1 index

						// Remaining cycles in the current harmonic run and fundamental run,
						// counted down as the steps consume them.
						int localHarmonicCyclesCount = currHarmonic.Data[i];
						int localHarmonicH1CyclesCount = aggreegetHarmonicOneCyclesCount[k];

						int workedOutCyclesCount = 0;

						//RMS
						double[] outVector		= null;
						if (IsBinaryState)
							outVector			= new double[NumberOfCycles];
						double maxRMS			= double.MinValue;
						double minRMS			= double.MaxValue;
						double durationTimesRMSSquare = 0;

						//percentage
						double[] percOutVector	= null;
						if (IsBinaryState)
							percOutVector		= new double[NumberOfCycles];
						double maxPerc			= double.MinValue;
						double minPerc			= double.MaxValue;
						double durationTimesRMSSquarePerc = 0;

						// Walks this harmonic's runs and the fundamental's runs together. Each
						// step covers the overlap of the two current runs, so every cycle is
						// divided by the fundamental that holds in that same cycle. Example:
						// harmonic runs of 3 and 2 cycles against fundamental runs of 2 and 3 give
						// steps of 2, 1 and 2 cycles, 5 in all.
						while (workedOutCyclesCount < NumberOfCycles)
						{
							double currDuration = 0;

							double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
							double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

							val *= val;
							refVal *= refVal;
							double rms = Math.Sqrt(val + refVal) * _NominalDouble;

							double perc = Double.NaN;
							// A zero fundamental leaves perc as NaN. NaN fails every < and > test,
							// so it never becomes min or max, but it turns the weighted sum below
							// into NaN.
							if (aggreegetHarmonicOne[k] != 0)	//if something wrent wrong
								perc = rms / aggreegetHarmonicOne[k] * 100;

							// Length of this step: the cycles left before either current run ends.
							int min = Math.Min(localHarmonicCyclesCount, localHarmonicH1CyclesCount);

							//Min
							if (rms < minRMS)
								minRMS = rms;
							//Max
							if (rms > maxRMS)
								maxRMS = rms;

							//Min
							if (perc < minPerc)
								minPerc = perc;
							//Max
							if (perc > maxPerc)
								maxPerc = perc;

							//RMS and Percentage
							for (int m = 0; m < min; ++m)
							{
								if (IsBinaryState)
								{
									outVector[active] = rms;
									percOutVector[active] = perc;
								}
								currDuration += _DurationVector[active];

								++active;
							}

							//Duration the sum of(T*RMS^2)
							durationTimesRMSSquare += (rms * rms * currDuration);
							//Percentage
							durationTimesRMSSquarePerc += (perc * currDuration);

							workedOutCyclesCount += min;
							localHarmonicCyclesCount -= min;
							localHarmonicH1CyclesCount -= min;

							// time to get next harmonic
							if (localHarmonicCyclesCount == 0)
							{
								i += 3;
								if (currHarmonic.Data.Length > i)
									localHarmonicCyclesCount = currHarmonic.Data[i];
							}

							// time to get next harmonicH1
							if (localHarmonicH1CyclesCount == 0)
							{
								k++;
								if (aggreegetHarmonicOneCyclesCount.Count > k)
									localHarmonicH1CyclesCount = aggreegetHarmonicOneCyclesCount[k];
							}
						}


						_HarmonicsRMSVecotr.Add(_ActiveHarmonicList[j], outVector);
						_HarmonicsRMSSumTimeDuration.Add(_ActiveHarmonicList[j], durationTimesRMSSquare);
						_HarmonicsRMSMinValue.Add(_ActiveHarmonicList[j], minRMS);
						_HarmonicsRMSMaxValue.Add(_ActiveHarmonicList[j], maxRMS);

						_HarmonicsRMSPercVecotr.Add(_ActiveHarmonicList[j], percOutVector);
						_HarmonicsRMSPercSumTimeDuration.Add(_ActiveHarmonicList[j], durationTimesRMSSquarePerc);
						_HarmonicsRMSPercMinValue.Add(_ActiveHarmonicList[j], minPerc);
						_HarmonicsRMSPercMaxValue.Add(_ActiveHarmonicList[j], maxPerc);
					}
				}
				#endregion Non Naive Calculation w/ RMS
			}
			else if (doNonPrecRMS && doPercInRMS != false && _IndexOfFirstHarmonic == -1)
			{
				//NON NAIVE CODE
				#region Non-Naive Calculation w/o RMS

				//DC
				if (_IndexOfDC != -1)
				{
					Harmonic currHarmonic = _ActiveHarmonicHelper[_IndexOfDC];

					int active = 0;
					double[] outVector = null;
					if (IsBinaryState)
						outVector = new double[currHarmonic.Cycles];

					double max = double.MinValue;
					double min = double.MaxValue;
					double durationTimesRMSSquare = 0;
					for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
					{
						double currDuration = 0;

						double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
						double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

						val *= val;
						refVal *= refVal;
						double rms = Math.Sqrt((val + refVal) / 2) * _NominalDouble;

						for (int j = currHarmonic.Data[i]; j > 0; --j)
						{
							if (IsBinaryState)
								outVector[active] = rms;
							currDuration += _DurationVector[active];

							++active;
						}

						//Min
						if (rms < min)
							min = rms;
						//Max
						if (rms > max)
							max = rms;
						//Duration the sum of(T*RMS^2)
						durationTimesRMSSquare += (rms * rms * currDuration);
					}

					_HarmonicsRMSVecotr.Add(0, outVector);
					_HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
					_HarmonicsRMSMinValue.Add(0, min);
					_HarmonicsRMSMaxValue.Add(0, max);
				}

			
				if (IndexOfFirstHarmonicGreaterThanOne != -1)//always true if _DoHarmonicRMS==true and all harmonics with index different than 0 and 1
				{
					for (int j = IndexOfFirstHarmonicGreaterThanOne; j < _ActiveHarmonicList.Length; ++j)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[j];

						int active = 0;
						double[] outVector = null;
						if (IsBinaryState)
							outVector = new double[NumberOfCycles];

						double max = double.MinValue;
						double min = double.MaxValue;
						double durationTimesRMSSquare = 0;

						// RRMSh
						double[] percOutVector = null;
						if (IsBinaryState)
							percOutVector = new double[NumberOfCycles];

						for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
						{
							double currDuration = 0;

							double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
							double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

							val *= val;
							refVal *= refVal;
							double rms = Math.Sqrt(val + refVal) * _NominalDouble;
							// RRMSh
							double perc = Double.NaN;

							for (int k = currHarmonic.Data[i]; k > 0; --k)
							{
								if (IsBinaryState)
								{
									outVector[active] = rms;
									// RRMSh
									percOutVector[active] = perc;
								}
								currDuration += _DurationVector[active];

								++active;
							}

							//Min
							if (rms < min)
								min = rms;
							//Max
							if (rms > max)
								max = rms;
							//Duration the sum of(T*RMS^2)
							durationTimesRMSSquare += (rms * rms * currDuration);
						}

						_HarmonicsRMSVecotr.Add(_ActiveHarmonicList[j], outVector);
						_HarmonicsRMSSumTimeDuration.Add(_ActiveHarmonicList[j], durationTimesRMSSquare);
						_HarmonicsRMSMinValue.Add(_ActiveHarmonicList[j], min);
						_HarmonicsRMSMaxValue.Add(_ActiveHarmonicList[j], max);

						// RRMSh
						_HarmonicsRMSPercVecotr.Add(_ActiveHarmonicList[j], percOutVector);
						// NaN sums and limits mark that no percentage exists for this harmonic.
						_HarmonicsRMSPercSumTimeDuration.Add(_ActiveHarmonicList[j], double.NaN);
						_HarmonicsRMSPercMinValue.Add(_ActiveHarmonicList[j], double.NaN);
						_HarmonicsRMSPercMaxValue.Add(_ActiveHarmonicList[j], double.NaN);
					}
				}
				#endregion Non Naive Calculation w/o RMS
			}
			else if (doNonPrecRMS && !doPercInRMS)
			{
				#region Naive Calculation?

				//DC
				if (_IndexOfDC != -1)
				{
					Harmonic currHarmonic = _ActiveHarmonicHelper[_IndexOfDC];

					int active = 0;
					double[] outVector = null;
					if (IsBinaryState)
						outVector = new double[currHarmonic.Cycles];

					double max = double.MinValue;
					double min = double.MaxValue;
					double durationTimesRMSSquare = 0;
					for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
					{
						double currDuration = 0;

						double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
						double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

						val *= val;
						refVal *= refVal;
						double rms = Math.Sqrt((val + refVal) / 2) * _NominalDouble;

						for (int j = currHarmonic.Data[i]; j > 0; --j)
						{
							if (IsBinaryState)
								outVector[active] = rms;
							currDuration += _DurationVector[active];

							++active;
						}

						//Min
						if (rms < min)
							min = rms;
						//Max
						if (rms > max)
							max = rms;
						//Duration the sum of(T*RMS^2)
						durationTimesRMSSquare += (rms * rms * currDuration);
					}

					_HarmonicsRMSVecotr.Add(0, outVector);
					_HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
					_HarmonicsRMSMinValue.Add(0, min);
					_HarmonicsRMSMaxValue.Add(0, max);
				}

				if (_IndexOfFirstHarmonicGreaterThanDC != -1)//always true if _DoHarmonicRMS==true and all harmonics with index different than 0
				{
					for (int j = IndexOfFirstHarmonicGreaterThanDC; j < _ActiveHarmonicList.Length; ++j)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[j];

						int active = 0;
						double[] outVector = null;
						if (IsBinaryState)
							outVector = new double[currHarmonic.Cycles];

						double max = double.MinValue;
						double min = double.MaxValue;
						double durationTimesRMSSquare = 0;

						for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
						{
							double currDuration = 0;

							double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
							double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

							val *= val;
							refVal *= refVal;
							double rms = Math.Sqrt(val + refVal) * _NominalDouble;

							for (int k = currHarmonic.Data[i]; k > 0; --k)
							{
								if (IsBinaryState)
									outVector[active] = rms;
								currDuration += _DurationVector[active];

								++active;
							}

							//Min
							if (rms < min)
								min = rms;
							//Max
							if (rms > max)
								max = rms;
							//Duration the sum of(T*RMS^2)
							durationTimesRMSSquare += (rms * rms * currDuration);
						}

						_HarmonicsRMSVecotr.Add(_ActiveHarmonicList[j], outVector);
						_HarmonicsRMSSumTimeDuration.Add(_ActiveHarmonicList[j], durationTimesRMSSquare);
						_HarmonicsRMSMinValue.Add(_ActiveHarmonicList[j], min);
						_HarmonicsRMSMaxValue.Add(_ActiveHarmonicList[j], max);
					}
				}
				#endregion Naive Calculation
			}
			else if (!doNonPrecRMS && doPercInRMS != false && _IndexOfFirstHarmonic != -1)
			{
				#region Non Naive Calculation

				//RMSh1
				List<double> aggreegetHarmonicOne = null;
				List<int> aggreegetHarmonicOneCyclesCount = null;
				if (_IndexOfFirstHarmonic != -1)
				{
					Harmonic currHarmonic = _ActiveHarmonicHelper[_IndexOfFirstHarmonic];

					int active = 0;
					double[] outVector = null;
					if (IsBinaryState)
						outVector = new double[currHarmonic.Cycles];

					double max = double.MinValue;
					double min = double.MaxValue;
					double durationTimesRMSSquare = 0;

					aggreegetHarmonicOne = new List<double>(currHarmonic.Data.Length / 3);
					aggreegetHarmonicOneCyclesCount = new List<int>(currHarmonic.Data.Length / 3);

					for (int i = 0, iLen = currHarmonic.Data.Length; i < iLen; i += 3)
					{
						double currDuration = 0;

						double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
						double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

						val *= val;
						refVal *= refVal;
						double rms = Math.Sqrt(val + refVal) * _NominalDouble;

						//add RMS for RRMS calucaltion
						aggreegetHarmonicOne.Add(rms);
						int currSectionLen = currHarmonic.Data[i];
						aggreegetHarmonicOneCyclesCount.Add(currSectionLen);

						for (int j = currSectionLen; j > 0; --j)
						{
							if (IsBinaryState)
								outVector[active] = rms;
							currDuration += _DurationVector[active];

							++active;
						}

						//Min
						if (rms < min)
							min = rms;
						//Max
						if (rms > max)
							max = rms;
						//Duration the sum of(T*RMS^2)
						durationTimesRMSSquare += (rms * rms * currDuration);
					}

					_HarmonicsRMSVecotr.Add(1, outVector);
					_HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
					_HarmonicsRMSMinValue.Add(1, min);
					_HarmonicsRMSMaxValue.Add(1, max);
				}

				if (IndexOfFirstHarmonicGreaterThanOne != -1)
				{
					for (int j = IndexOfFirstHarmonicGreaterThanOne; j < _ActiveHarmonicList.Length; ++j)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[j];

						int active = 0;

						int i = 0;										// Harmonic index
						int k = 0;										// HarmonicH1 index

						int localHarmonicCyclesCount = currHarmonic.Data[i];
						// Uses the fundamental's run list built above. This branch is entered only
						// when a fundamental exists, so the list is not null here.
						int localHarmonicH1CyclesCount = aggreegetHarmonicOneCyclesCount[k];

						int workedOutCyclesCount = 0;

						double[] percOutVector = null;
						if (IsBinaryState)
							percOutVector = new double[NumberOfCycles];

						double maxPerc = double.MinValue;
						double minPerc = double.MaxValue;
						double durationTimesRMSSquarePerc = 0;



						while (workedOutCyclesCount < NumberOfCycles)
						{
							double currDuration = 0;

							double val = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 1]);
							double refVal = FENROBEXConverters.Convert511ToDouble(currHarmonic.Data[i + 2]);

							val *= val;
							refVal *= refVal;
							double rms = Math.Sqrt(val + refVal) * _NominalDouble;

							double perc = Double.NaN;
							if (aggreegetHarmonicOne[k] != 0)	//if something wrent wrong
								perc = rms / aggreegetHarmonicOne[k] * 100;

							int min = Math.Min(localHarmonicCyclesCount, localHarmonicH1CyclesCount);

							//Min
							if (perc < minPerc)
								minPerc = perc;
							//Max
							if (perc > maxPerc)
								maxPerc = perc;

							//Percentage
							for (int m = 0; m < min; ++m)
							{
								if (IsBinaryState)
									percOutVector[active] = perc;
								currDuration += _DurationVector[active];

								++active;
							}

							//Percentage
							durationTimesRMSSquarePerc += (perc * currDuration);

							workedOutCyclesCount += min;
							localHarmonicCyclesCount -= min;
							localHarmonicH1CyclesCount -= min;

							// time to get next harmonic
							if (localHarmonicCyclesCount == 0)
							{
								i += 3;
								if (currHarmonic.Data.Length > i)
									localHarmonicCyclesCount = currHarmonic.Data[i];
							}

							// time to get next harmonicH1
							if (localHarmonicH1CyclesCount == 0)
							{
								k++;
								if (aggreegetHarmonicOneCyclesCount.Count > k)
									localHarmonicH1CyclesCount = aggreegetHarmonicOneCyclesCount[k];
							}
						}


						_HarmonicsRMSPercVecotr.Add(_ActiveHarmonicList[j], percOutVector);
						_HarmonicsRMSPercSumTimeDuration.Add(_ActiveHarmonicList[j], durationTimesRMSSquarePerc);
						_HarmonicsRMSPercMinValue.Add(_ActiveHarmonicList[j], minPerc);
						_HarmonicsRMSPercMaxValue.Add(_ActiveHarmonicList[j], maxPerc);
					}
				}
				#endregion Non Naive Calculation
			}
			else if (!doNonPrecRMS)
			{
				#region Perc Naive Calculation

				//RRMS
				if (doPercInRMS && _IndexOfFirstHarmonic == -1 && IndexOfFirstHarmonicGreaterThanOne != -1)
				{
					for (int j = IndexOfFirstHarmonicGreaterThanOne; j < _ActiveHarmonicList.Length; ++j)
					{
						Harmonic currHarmonic = _ActiveHarmonicHelper[j];

						double[] percOutVector = null;
						if (IsBinaryState)
							percOutVector = new double[NumberOfCycles];

						// Percentage only, with no fundamental: the vectors are all NaN and the
						// aggregates are NaN.
						if (IsBinaryState)
						{
							for (int i = 0; i < NumberOfCycles; i++)
							{
								percOutVector[i] = double.NaN;
							}
						}

						_HarmonicsRMSPercVecotr.Add(_ActiveHarmonicList[j], percOutVector);
						_HarmonicsRMSPercSumTimeDuration.Add(_ActiveHarmonicList[j], double.NaN);
						_HarmonicsRMSPercMinValue.Add(_ActiveHarmonicList[j], double.NaN);
						_HarmonicsRMSPercMaxValue.Add(_ActiveHarmonicList[j], double.NaN);
					}
				}
				#endregion Perc Naive Calculation
			}
		}

		#endregion calculation Harmonics
		#region summaries
		/// <summary>
		/// Each requested output is filled from the dictionaries built by CalculateHarmonics, which
		/// must run first.
		/// </summary>
		public override void SummUpHarmonics()
		{
			if(_DoHarmonicRMS)
				SummUpRMSHarmonics();
			if (_DoHarmonicPrecentageRMS)
				SummUpPrecentageRMSHarmonics();
			if (_DoHarmonicRMSAll)
				SummUpRMSAllHarmonics();
			if (_DoHarmonicPrecentageRMSAll)
				SummUpPrecentageRMSAllHarmonics();
		}

		public void SummUpRMSHarmonics()
		{
			foreach (int key in _SummaryDataRMSSingleHarmonics.Keys)
			{
				if (_HarmonicsRMSVecotr.ContainsKey(key))
				{
					_SummaryDataRMSSingleHarmonics[key].Data				= _HarmonicsRMSVecotr[key];
					_SummaryDataRMSSingleHarmonics[key].SumTimesDuration	= _HarmonicsRMSSumTimeDuration[key];
					_SummaryDataRMSSingleHarmonics[key].Min					= _HarmonicsRMSMinValue[key];
					_SummaryDataRMSSingleHarmonics[key].Max					= _HarmonicsRMSMaxValue[key];
					_SummaryDataRMSSingleHarmonics[key].DurationInSeconds	= _ChunkDuration;
					_SummaryDataRMSSingleHarmonics[key].Mode				= SummaryData.SummaryMode.StandardData;
				}
				//NOTE: OPR.3.11.11.	Spare Channels. Use NULL or zeros if the all the harmonic is zeros
				else
				{
					// A harmonic with no computed values gets a zero vector of NumberOfCycles
					// entries and AllZeros mode.
					_SummaryDataRMSSingleHarmonics[key].Data = new double[NumberOfCycles];
					_SummaryDataRMSSingleHarmonics[key].SumTimesDuration	= 0;
					_SummaryDataRMSSingleHarmonics[key].Min					= 0;
					_SummaryDataRMSSingleHarmonics[key].Max					= 0;
					_SummaryDataRMSSingleHarmonics[key].DurationInSeconds	= _ChunkDuration;
					_SummaryDataRMSSingleHarmonics[key].Mode				= SummaryData.SummaryMode.AllZeros;
				}
			}
		}

		public void SummUpPrecentageRMSHarmonics()
		{
			//NOTE:: "The values will be dividing all the RMS harmonic cycles by the RMS of h1 cycles"
			//			so if the h1 is zero we are left with NaN

			//This holder used for case "No freqiency harmonic for the all chunk"
			double[] nonAvailableH1ChunkHolder		= new double[NumberOfCycles];

			//if no fundamentalexist we connot calculate it
			if (_IndexOfFirstHarmonic == -1)
			{
				for (int i = 0; i < NumberOfCycles; i++)
				{
					nonAvailableH1ChunkHolder[i] = double.NaN;
				}
			}


			foreach (int key in _SummaryDataHarmonicsPrecentage.Keys)//The keys are the same as _SummaryDataRMSSingleHarmonics instance
			{
				if (_HarmonicsRMSPercVecotr.ContainsKey(key))
				{
					_SummaryDataHarmonicsPrecentage[key].Data					= _HarmonicsRMSPercVecotr[key];
					_SummaryDataHarmonicsPrecentage[key].SumTimesDuration		= _HarmonicsRMSPercSumTimeDuration[key];
					_SummaryDataHarmonicsPrecentage[key].Min					= _HarmonicsRMSPercMinValue[key];
					_SummaryDataHarmonicsPrecentage[key].Max					= _HarmonicsRMSPercMaxValue[key];
					_SummaryDataHarmonicsPrecentage[key].DurationInSeconds		= _ChunkDuration;
					_SummaryDataHarmonicsPrecentage[key].Mode					= SummaryData.SummaryMode.StandardData;
				}
				//NOTE: OPR.3.11.11.	Spare Channels. Use NULL if the all the harmonic is null
				else
				{
					_SummaryDataHarmonicsPrecentage[key].Data					= nonAvailableH1ChunkHolder;

					// With no fundamental a percentage is undefined, so the mode is AllNaNs. With
					// a fundamental, a missing harmonic counts as zero.
					if (_IndexOfFirstHarmonic == -1)
					{
						_SummaryDataHarmonicsPrecentage[key].SumTimesDuration			= Double.NaN;
						_SummaryDataHarmonicsPrecentage[key].Min						= Double.NaN;
						_SummaryDataHarmonicsPrecentage[key].Max						= Double.NaN;
						_SummaryDataHarmonicsPrecentage[key].DurationInSeconds			= _ChunkDuration;
						_SummaryDataHarmonicsPrecentage[key].Mode						= SummaryData.SummaryMode.AllNaNs;
					}
					else
					{
						_SummaryDataHarmonicsPrecentage[key].SumTimesDuration			= 0;
						_SummaryDataHarmonicsPrecentage[key].Min						= 0;
						_SummaryDataHarmonicsPrecentage[key].Max						= 0;
						_SummaryDataHarmonicsPrecentage[key].DurationInSeconds			= _ChunkDuration;
						_SummaryDataHarmonicsPrecentage[key].Mode						= SummaryData.SummaryMode.AllZeros;
					}
				}
			}
		}

		public void SummUpRMSAllHarmonics()
		{
			foreach (int key in _HarmonicsRMSVecotr.Keys)
			{
				// Adds every computed harmonic, DC and the fundamental included, all in
				// StandardData mode.
				_SummaryDataRMSAllHarmonics.AddData(key, _HarmonicsRMSVecotr[key]);
				_SummaryDataRMSAllHarmonics.AddSumTimesDuration(key, _HarmonicsRMSSumTimeDuration[key]);
				_SummaryDataRMSAllHarmonics.AddMin(key, _HarmonicsRMSMinValue[key]);
				_SummaryDataRMSAllHarmonics.AddMax(key, _HarmonicsRMSMaxValue[key]);
				// Same value on every pass. Because it is set inside the loop, it stays untouched
				// when nothing was computed.
				_SummaryDataRMSAllHarmonics.DurationInSeconds = _ChunkDuration;
				_SummaryDataRMSAllHarmonics.AddMode(key, SummaryMode1.StandardData);
			}
		}
		public void SummUpPrecentageRMSAllHarmonics()
		{
			foreach (int key in _HarmonicsRMSPercVecotr.Keys)
			{
				_SummaryDataRMSPrecentageAllHarmonics.AddData(key, _HarmonicsRMSPercVecotr[key]);
				_SummaryDataRMSPrecentageAllHarmonics.AddSumTimesDuration(key, _HarmonicsRMSPercSumTimeDuration[key]);
				_SummaryDataRMSPrecentageAllHarmonics.AddMin(key, _HarmonicsRMSPercMinValue[key]);
				_SummaryDataRMSPrecentageAllHarmonics.AddMax(key, _HarmonicsRMSPercMaxValue[key]);
				_SummaryDataRMSPrecentageAllHarmonics.DurationInSeconds = _ChunkDuration;
				_SummaryDataRMSPrecentageAllHarmonics.AddMode(key, SummaryMode1.StandardData);
			}
		}
		private void InitializeHarmonicsValues()
		{
			_HarmonicsRMSVecotr.Clear();
			_HarmonicsRMSSumTimeDuration.Clear();
			_HarmonicsRMSMinValue.Clear();
			_HarmonicsRMSMaxValue.Clear();

			_HarmonicsRMSPercVecotr.Clear();
			_HarmonicsRMSPercSumTimeDuration.Clear();
			_HarmonicsRMSPercMinValue.Clear();
			_HarmonicsRMSPercMaxValue.Clear();
		}

		 
		#endregion summaries
		#endregion ASA Members
	}
}
