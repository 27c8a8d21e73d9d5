/*
 * Combines three phase signals into per-cycle symmetrical components: it takes each phase's
 * fundamental phasor and derives the positive, negative and zero sequence magnitudes and the
 * negative/positive and zero/positive ratios in percent. Callers register wanted outputs through
 * the InitializeSummary methods, which set the matching Needed flag and add a delegate. Then, per
 * cycle, NextCycle advances the phases, Calculate computes only the flagged values, and SummUp
 * feeds them with the cycle duration into their SummaryData. Built from a single phase, it reports
 * zeros and forwards timing properties to L1.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
	public class SignalDataTriple : SignalDataBase
	{
		/// <summary>
		/// One delegate per registered summary output; SummUp invokes each of them, and it is null
		/// between Reset and InitializeData.
		/// </summary>
		private HashSet<delegate_SummUp> _Delegetas;

		private SignalDataBase _L1;
		private SignalDataBase _L2;
		private SignalDataBase _L3;

		/// <summary>
		/// Cycle index of this triple, compared with each phase's own CurrentCycle in NextCycle.
		/// </summary>
		private int _CurrentCycle;

		private double _PosistiveSequence;
		private double _NegativeSequence;
		private double _ZeroSequence;
		private double _Unbalance;
		private double _ZeroUnbalance;

		private SummaryData _SummaryDataPosistiveSequence;
		private bool _IsPosistiveSequenceNeeded;

		private SummaryData _SummaryDataNegativeSequence;
		private bool _IsNegativeSequenceNeeded;

		private SummaryData _SummaryDataZeroSequence;
		private bool _IsZeroSequenceNeeded;

		private SummaryData _SummaryDataUnbalance;
		private bool _IsUnbalanceNeeded;

		private SummaryData _SummaryDataZeroUnbalance;
		private bool _IsZeroUnbalanceNeeded;

		/// <summary>
		/// Set once a value is computed and cleared only by InvalidateComputedUnbalaceParameters,
		/// so a value is reused until the phases report a harmonic cycle change or Reset runs.
		/// </summary>
		private bool _IsPosistiveSequenceValid;
		private bool _IsNegativeSequenceValid;
		private bool _IsZeroSequenceValid;
		private bool _IsUnbalanceValid;
		private bool _IsZeroUnbalanceValid;

		/// <summary>
		/// True for the single-phase constructor and initializer, where _L2 and _L3 are not set, so
		/// every path that reads them is guarded by this flag.
		/// </summary>
		private bool _isNotRightTopology;

		/// <summary>
		/// Real and imaginary parts of the 120° rotation operator a (-0.5 + j0.866) and of a² (-0.5
		/// - j0.866), used in the complex products of CalculateUnbalance.
		/// </summary>
		protected readonly double A_REAL = -(1 / 2d);
		protected readonly double A_IMAGE = System.Math.Sqrt(3)/2;
		protected readonly double A_POWER2_REAL = -(1 / 2d);
		protected readonly double A_POWER2_IMAGE = -(System.Math.Sqrt(3)/2);

		public SignalDataTriple(SignalDataBase L1, SignalDataBase L2, SignalDataBase L3)
			: base(L1.FrequencyNominal, L1.Topology, L1.SignalStartTime, L1.SignalEndTime)
		{
			_L1 = L1;
			_L2 = L2;
			_L3 = L3;
			_CurrentCycle = 0;
			_isNotRightTopology = false;
			_Delegetas = new HashSet<delegate_SummUp>();

			_IsInitialized = false;//developement purpose to know if initialize is called
		}

		/// <summary>
		/// Single-phase form: only _L1 is stored, so NextCycle does nothing and Calculate writes
		/// zeros.
		/// </summary>
		public SignalDataTriple(SignalDataBase L1): base(L1.FrequencyNominal, L1.Topology, L1.SignalStartTime, L1.SignalEndTime)
		{
			_L1 = L1;
			_CurrentCycle = 0;
			_isNotRightTopology = true;
			_Delegetas = new HashSet<delegate_SummUp>();

			_IsInitialized = false;//developement purpose to know if initialize is called
		}

		/// <summary>
		/// Increments its own counter and advances a phase only while that phase lags behind it, so
		/// a phase that is already on this cycle is not stepped a second time.
		/// </summary>
		public override void NextCycle()
		{
			if (!_isNotRightTopology)
			{
				_CurrentCycle++;

				if (_L1.CurrentCycle < _CurrentCycle)
					_L1.NextCycle();

				if (_L2.CurrentCycle < _CurrentCycle)
					_L2.NextCycle();

				if (_L3.CurrentCycle < _CurrentCycle)
					_L3.NextCycle();

				// Any phase changing its harmonic cycle makes all cached sequence values stale, so
				// the next Calculate recomputes them from the new phasors.
				if (IsHarmonicCycleChanged)
					InvalidateComputedUnbalaceParameters();
			}
		}

		public override bool IsFirstCycle
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.IsFirstCycle; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.IsFirstCycle;
			}
		}

		public override bool IsLastCycle
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.IsLastCycle; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.IsLastCycle;
			}
		}

		public override int NumberOfCycles
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.NumberOfCycles; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.NumberOfCycles;
			}
		}

		public override double CycleDuration
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.CycleDuration; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.CycleDuration;
			}
		}

		public override VoltageCurrent VoltageCurrent
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.VoltageCurrent; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.VoltageCurrent;
			}
		}

		public override bool IsHarmonicCycleChanged
		{
			get 
			{
				if (!_isNotRightTopology)
					return (_L1.IsHarmonicCycleChanged || _L2.IsHarmonicCycleChanged || _L3.IsHarmonicCycleChanged); //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.IsHarmonicCycleChanged;
			}
		}

		public override bool IsFrequencyCycleChanged
		{
			get 
			{
				if (!_isNotRightTopology)
					return (_L1.IsFrequencyCycleChanged || _L2.IsFrequencyCycleChanged || _L3.IsFrequencyCycleChanged); //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.IsFrequencyCycleChanged;
			}
		}

		public override int CurrentCycle
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.CurrentCycle; //svejedno je jer se fazni moraju pod faznim uslovima ponasati
				else
					return _L1.CurrentCycle;
			}
		}

		public override double Frequency
		{
			get 
			{
				if (!_isNotRightTopology)
					return _L1.Frequency; //svejedno je jer ce harmonici faz asvejedno biti namestaavni
				else
					return _L1.Frequency;
			}
		}

		/// <summary>
		/// Must run before SummUp in a cycle, because the summary delegates read whatever the
		/// sequence fields hold at that moment.
		/// </summary>
		public override void Calculate()
		{
			if (!_isNotRightTopology)
			{
				CalculateUnbalance(_IsPosistiveSequenceNeeded, _IsNegativeSequenceNeeded, _IsZeroSequenceNeeded, _IsUnbalanceNeeded, _IsZeroUnbalanceNeeded);
			}
			else
			{
				_PosistiveSequence = 0;
				_NegativeSequence = 0;
				_ZeroSequence = 0;
				_Unbalance = 0;
				_ZeroUnbalance = 0;
			}
		}

		/// <summary>
		/// Each delegate adds its own sequence value, weighted by L1's CycleDuration; with no
		/// registered outputs, nothing happens.
		/// </summary>
		public override void SummUp()
		{
			foreach (delegate_SummUp d in _Delegetas)
			{
				d.Invoke(CycleDuration);
			}
		}

		/// <summary>
		/// ////////////////////////////////////////////A=-0.5+i0.866
		/// A2=-0.5-i0.866
		/// ////////////////////////////////////////////[Vo]      1/3[1    1    1 ][V1]
		/// ////////////////////////////////////////////[V1] =   1/3[1    A    A2][V2]
		/// ////////////////////////////////////////////[V2]      1/3[1    A2   A ][V3]
		/// </summary>
		private void CalculateUnbalance(bool DoPositive, bool DoNegative, bool DoZero, bool DoUnbalance, bool DoZeroUnbalance)
		{
			// With nothing requested, the phase phasors are not even read.
			if (!DoPositive && !DoNegative && !DoZero && !DoUnbalance && !DoZeroUnbalance)
				return;

			double ReL1 = _L1.FundamentalReal;
			double ImL1 = _L1.FundamentalImage;
			double ReL2 = _L2.FundamentalReal;
			double ImL2 = _L2.FundamentalImage;
			double ReL3 = _L3.FundamentalReal;
			double ImL3 = _L3.FundamentalImage;

			// Unbalance is negative over positive, and zero unbalance is zero over positive, so
			// the needed sequences are forced on even when no summary for them was registered.
			if (DoUnbalance)
			{
				DoPositive = true;
				DoNegative = true;
			}
			if (DoZeroUnbalance)
			{
				DoPositive = true;
				DoZero = true;
			}

			// Positive sequence V1 = (L1 + a·L2 + a²·L3)/3, as a magnitude. With balanced phasors
			// L1=1∠0°, L2=1∠-120° and L3=1∠120°, a·L2 and a²·L3 both rotate to 1∠0°, giving
			// (1+1+1)/3 = 1.
			if (DoPositive && !_IsPosistiveSequenceValid)
			{
				//v1
				double Re2 = A_REAL * ReL2 - A_IMAGE *ImL2;
				double Im2 = A_REAL * ImL2 + A_IMAGE * ReL2;
				double Re3 = A_POWER2_REAL * ReL3 - A_POWER2_IMAGE * ImL3; ;
				double Im3 = A_POWER2_REAL * ImL3 + A_POWER2_IMAGE * ReL3;

				double Re = (ReL1 + Re2 + Re3) / 3d;
				double Im = (ImL1 + Im2 + Im3) / 3d;

				_PosistiveSequence = Re*Re + Im*Im;
				_PosistiveSequence = System.Math.Sqrt(_PosistiveSequence);

				_IsPosistiveSequenceValid = true;
			}

			// Negative sequence V2 = (L1 + a²·L2 + a·L3)/3, as a magnitude. For the balanced
			// example, a²·L2 = 1∠120° and a·L3 = 1∠240°, which cancel L1, so the result is 0.
			if (DoNegative && !_IsNegativeSequenceValid)
			{
				//v2
				double Re2 = A_POWER2_REAL * ReL2 - A_POWER2_IMAGE * ImL2;
				double Im2 = A_POWER2_REAL * ImL2 + A_POWER2_IMAGE * ReL2;
				double Re3 = A_REAL * ReL3 - A_IMAGE * ImL3;
				double Im3 = A_REAL * ImL3 + A_IMAGE * ReL3;

				double Re = (ReL1 + Re2 + Re3) / 3d;
				double Im = (ImL1 + Im2 + Im3) / 3d;

				_NegativeSequence = Re*Re + Im*Im;
				_NegativeSequence = System.Math.Sqrt(_NegativeSequence);

				_IsNegativeSequenceValid = true;
			}

			// Zero sequence V0 is the magnitude of the plain phasor average, which is also 0 for
			// the balanced example.
			if (DoZero && !_IsZeroSequenceValid)
			{
				//v0
				double Re = (ReL1 + ReL2 + ReL3) / 3d;
				double Im = (ImL1 + ImL2 + ImL3) / 3d;

				_ZeroSequence = Re * Re + Im * Im;
				_ZeroSequence = System.Math.Sqrt(_ZeroSequence);

				_IsZeroSequenceValid = true;
			}

			if (DoUnbalance && !_IsUnbalanceValid)
			{
				try
				{
					// Percentage ratio built from the values forced on above; for the balanced
					// example it is 0/1·100 = 0.
					_Unbalance = (_NegativeSequence / _PosistiveSequence) * 100d;
					_IsUnbalanceValid = true;
				}
				catch (DivideByZeroException)
				{
					_Unbalance = double.NaN;
				}
			}

			if (DoZeroUnbalance && !_IsZeroUnbalanceValid)
			{
				try
				{
					// Zero-sequence ratio in percent, relative to the same positive sequence as
					// the unbalance.
					_ZeroUnbalance = (_ZeroSequence / _PosistiveSequence) * 100d;
					_IsZeroUnbalanceValid = true;
				}
				catch (DivideByZeroException)
				{
					_ZeroUnbalance = double.NaN;
				}
			}
		}

		public double PositiveSequence
		{
			get { return _PosistiveSequence; }
		}

		public double NegativeSequence
		{
			get { return _NegativeSequence; }
		}

		public double ZeroSequence
		{
			get { return _ZeroSequence; }
		}

		public double Unbalance
		{
			get { return _Unbalance; }
		}

		public double ZeroUnbalance
		{
			get { return _ZeroUnbalance; }
		}

		/// <summary>
		/// The SummaryData, Needed flag and delegate are created only on the first call. Later
		/// calls just add another attribute to the existing summary, and their AvgType is not used.
		/// </summary>
		public void InitializeSummaryPositiveSequence(CodesAttribute Attribute, AvgCalculationType AvgType)
		{
			if (_SummaryDataPosistiveSequence == null)
			{
				// Sized from L1's NumberOfCycles, so the phases must already be assigned when this
				// is called.
				_SummaryDataPosistiveSequence = new SummaryData(this.NumberOfCycles, AvgType);
				_IsPosistiveSequenceNeeded = true;
				delegate_SummUp d = new delegate_SummUp(this.SummUpPositiveSequence);
				_Delegetas.Add(d);
			}

			_SummaryDataPosistiveSequence.AddAttribute(Attribute);
		}

		public void SummUpPositiveSequence(double CurrentCycleDuration)
		{
			_SummaryDataPosistiveSequence.SummUp(_PosistiveSequence, CurrentCycleDuration);
		}

		public void InitializeSummaryNegativeSequence(CodesAttribute Attribute, AvgCalculationType AvgType)
		{
			if (_SummaryDataNegativeSequence == null)
			{
				_SummaryDataNegativeSequence = new SummaryData(this.NumberOfCycles, AvgType);
				_IsNegativeSequenceNeeded = true;
				delegate_SummUp d = new delegate_SummUp(this.SummUpNegativeSequence);
				_Delegetas.Add(d);
			}

			_SummaryDataNegativeSequence.AddAttribute(Attribute);
		}

		public void SummUpNegativeSequence(double CurrentCycleDuration)
		{
			_SummaryDataNegativeSequence.SummUp(_NegativeSequence, CurrentCycleDuration);
		}

		public void InitializeSummaryZeroSequence(CodesAttribute Attribute, AvgCalculationType AvgType)
		{
			if (_SummaryDataZeroSequence == null)
			{
				_SummaryDataZeroSequence = new SummaryData(this.NumberOfCycles, AvgType);
				_IsZeroSequenceNeeded = true;
				delegate_SummUp d = new delegate_SummUp(this.SummUpZeroSequence);
				_Delegetas.Add(d);
			}

			_SummaryDataZeroSequence.AddAttribute(Attribute);
		}

		public void SummUpZeroSequence(double CurrentCycleDuration)
		{
			_SummaryDataZeroSequence.SummUp(_ZeroSequence, CurrentCycleDuration);
		}

		public void InitializeSummaryUnbalace(CodesAttribute Attribute, AvgCalculationType AvgType)
		{
			if (_SummaryDataUnbalance == null)
			{
				_SummaryDataUnbalance = new SummaryData(this.NumberOfCycles, AvgType);
				_IsUnbalanceNeeded = true;
				delegate_SummUp d = new delegate_SummUp(this.SummUpUnbalance);
				_Delegetas.Add(d);
			}

			_SummaryDataUnbalance.AddAttribute(Attribute);
		}

		public void SummUpUnbalance(double CurrentCycleDuration)
		{
			_SummaryDataUnbalance.SummUp(_Unbalance, CurrentCycleDuration);
		}

		public void InitializeSummaryZeroUnbalace(CodesAttribute Attribute, AvgCalculationType AvgType)
		{
			if (_SummaryDataZeroUnbalance == null)
			{
				_SummaryDataZeroUnbalance = new SummaryData(this.NumberOfCycles, AvgType);
				_IsZeroUnbalanceNeeded = true;
				delegate_SummUp d = new delegate_SummUp(this.SummUpZeroUnbalance);
				_Delegetas.Add(d);
			}

			_SummaryDataZeroUnbalance.AddAttribute(Attribute);
		}

		public void SummUpZeroUnbalance(double CurrentCycleDuration)
		{
			_SummaryDataZeroUnbalance.SummUp(_ZeroUnbalance, CurrentCycleDuration);
		}

		public SummaryData SummaryPositiveSequence
		{
			get { return _SummaryDataPosistiveSequence; }
		}

		public SummaryData SummaryNegativeSequence
		{
			get { return _SummaryDataNegativeSequence; }
		}

		public SummaryData SummaryZeroSequence
		{
			get { return _SummaryDataZeroSequence; }
		}

		public SummaryData SummaryUnbalance
		{
			get { return _SummaryDataUnbalance; }
		}

		public SummaryData SummaryZeroUnbalance
		{
			get { return _SummaryDataZeroUnbalance; }
		}
		#region Pooling pattern reset implementation
		/// <summary>
		/// Returns the object to an empty pooled state: values zeroed, summaries and delegates
		/// dropped, phases detached. InitializeData must follow before any summary is registered or
		/// SummUp runs.
		/// </summary>
		public override void Reset()
		{
			InitializeTripleParameters();
			InvalidateComputedUnbalaceParameters();
			InitializeTripleNeeded();
			InitializeTripleInternalMembers();

			base.Reset(); // Resets all other base class entities 
		}

		#region Initializors for pooling (IObject interface) 
		/// <summary>
		/// Pool counterpart of the three-phase constructor; a new delegate set is made because
		/// Reset left it null.
		/// </summary>
		public void InitializeData(SignalDataBase L1, SignalDataBase L2, SignalDataBase L3)
		{
			InitializeData(L1.FrequencyNominal, L1.SignalStartTime, L1.SignalEndTime);
			_L1 = L1;
			_L2 = L2;
			_L3 = L3;
			_CurrentCycle = 0;
			_isNotRightTopology = false;
			_Delegetas = new HashSet<delegate_SummUp>();
		}

		/// <summary>
		/// Pool counterpart of the single-phase constructor, again with a new delegate set.
		/// </summary>
		public void InitializeData(SignalDataBase L1)
		{
			InitializeData(L1.FrequencyNominal, L1.SignalStartTime, L1.SignalEndTime);
			_L1 = L1;
			_CurrentCycle = 0;
			_isNotRightTopology = true;
			_Delegetas = new HashSet<delegate_SummUp>();
		}
		#endregion
		#endregion
		#region Helpers
		/// <summary>
		/// Forces every cached sequence and ratio to be recomputed on the next Calculate.
		/// </summary>
		private void InvalidateComputedUnbalaceParameters()
		{
			_IsPosistiveSequenceValid = false;
			_IsNegativeSequenceValid = false;
			_IsZeroSequenceValid = false;
			_IsUnbalanceValid = false;
			_IsZeroUnbalanceValid = false;
		}

		private void InitializeTripleParameters()
		{
			_PosistiveSequence = 0;
			_NegativeSequence = 0;
			_ZeroSequence = 0;
			_Unbalance = 0;
			_ZeroUnbalance = 0;

			_SummaryDataPosistiveSequence = null;
			_SummaryDataNegativeSequence = null;
			_SummaryDataZeroSequence = null;
			_SummaryDataUnbalance = null;
			_SummaryDataZeroUnbalance = null;
		}

		private void InitializeTripleNeeded()
		{
			_IsPosistiveSequenceNeeded = false;
			_IsNegativeSequenceNeeded = false;
			_IsZeroSequenceNeeded = false;
			_IsUnbalanceNeeded = false;
			_IsZeroUnbalanceNeeded = false;
		}

		/// <summary>
		/// Drops the phase references and the delegate set, so a pooled instance keeps no links to
		/// earlier signals.
		/// </summary>
		private void InitializeTripleInternalMembers()
		{
			_isNotRightTopology = false;
			_Delegetas = null;
			_L1 = null;
			_L2 = null;
			_L3 = null;
			_CurrentCycle = 0;
		}
#endregion        

		/// <summary>
		/// Signature shared by the SummUp methods; the argument is the current cycle duration used
		/// as the weight.
		/// </summary>
		private delegate void delegate_SummUp(double Duration);
	}	
}
