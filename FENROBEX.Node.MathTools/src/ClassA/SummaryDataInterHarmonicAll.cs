/*
 * Accumulates per-index statistics for a stream of inter-harmonic samples, where each SummUp call
 * supplies one amplitude per index and, in the three-list overload, a matching angle and phasor
 * angle. AddAttribute chooses which accumulations run (raw vectors, min/max, duration-weighted
 * sums) by pointing two delegates at the matching combination method, so it has to be called
 * before the first SummUp. Each accumulator creates its per-index entries on its own first call
 * and appends to or updates them afterwards, while _Mode records which indices ever carried a
 * non-zero amplitude. The Get methods read these dictionaries back, skip indices still marked
 * AllZeros, turn the min/max seeds into NaN, and divide the weighted sums by DurationInSeconds for
 * averages. Reset empties the accumulated data but keeps the chosen attributes, the delegates and
 * the duration.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common;
using System.Linq;
using FENROBEX.Server.Common.Data;



namespace FENROBEX.Node.MathTools.ClassA
{
	/// <summary>
	/// Every dictionary in this class is keyed by the position of a value in the input lists,
	/// starting at 0, so all lists passed to SummUp have to keep the same order and length between
	/// resets.
	/// </summary>
	public class SummaryDataInterHarmonicAll : ISummaryData
	{
		/// <summary>
		/// Within this class only AllZeros (the initial value) and StandardData are ever assigned;
		/// the getters leave out any index still marked AllZeros.
		/// </summary>
		public enum SummaryMode { StandardData, AllNaNs, AllZeros, AllOnes }

		/// <summary>
		/// Raw samples per index, one entry per SummUp call, filled only when the Base attribute
		/// selected a vector-collecting delegate.
		/// </summary>
		protected Dictionary<int, List<double>> _AmplitudeData; 
		/// <summary>
		/// Seeded with Double.MinValue so the first comparable sample always replaces it; a value
		/// still equal to the seed means no comparable sample arrived, and the getters report that
		/// as NaN.
		/// </summary>
		protected Dictionary<int, double> _MaxValueAmplitude; 
		/// <summary>
		/// Seeded with Double.MaxValue, the mirror image of the maximum seed.
		/// </summary>
		protected Dictionary<int, double> _MinValueAmplitude; 
		/// <summary>
		/// Sum of amplitude squared times the Duration of each call; the average getters divide it
		/// by DurationInSeconds.
		/// </summary>
		protected Dictionary<int, double> _SumAmplitudeValues; 

		protected Dictionary<int, List<double>> _AngleData;
		protected Dictionary<int, double> _MaxValueAngle;
		protected Dictionary<int, double> _MinValueAngle;
		/// <summary>
		/// Amplitude-weighted sums of the sine and cosine of each angle, i.e. the components of the
		/// summed phasors; Atan2 of the pair gives the average angle.
		/// </summary>
		protected Dictionary<int, double> _AngleSumSin;
		protected Dictionary<int, double> _AngleSumCos;

		protected Dictionary<int, List<double>> _PhasorAngleData;
		protected Dictionary<int, double> _MaxValuePhasorAngle;
		protected Dictionary<int, double> _MinValuePhasorAngle;
		/// <summary>
		/// Same weighted phasor sums as _AngleSumSin and _AngleSumCos, but built from the phasor
		/// angle list.
		/// </summary>
		protected Dictionary<int, double> _PhasorAngleSumSin;
		protected Dictionary<int, double> _PhasorAngleSumCos;

		/// <summary>
		/// Created on the first SummUp with one AllZeros entry per input index and raised to
		/// StandardData by the accumulators; no code here sets an entry back to AllZeros.
		/// </summary>
		protected Dictionary<int, SummaryMode> _Mode;

		//----------

		protected Int32 _Counter;
		/// <summary>
		/// Divisor for the averages; it is only changed through the property and is not summed from
		/// the Duration arguments of SummUp.
		/// </summary>
		private double _DurationInSeconds = 0;
		
		/// <summary>
		/// These three flags accumulate over AddAttribute calls and Reset does not clear them, so
		/// the selected combination survives a reset.
		/// </summary>
		protected bool _DoVctor;
		protected bool _DoMinMax;
		protected bool _DoAvg;

		/// <summary>
		/// Set to Ok by Reset and otherwise only changed through the Status property.
		/// </summary>
		protected SummaryStatus _Status;
		protected AvgCalculationType _AvgType;
		
		/// <summary>
		/// Signature shared by the three-list accumulators; DelgateSummUp holds the combination
		/// chosen by AddAttribute.
		/// </summary>
		private delegate void delegate_SummUp(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration);
		private SummaryDataInterHarmonicAll.delegate_SummUp DelgateSummUp;

		
		/// <summary>
		/// Signature of the amplitude-only accumulators, used by the two-argument SummUp overload.
		/// </summary>
		private delegate void delegate_SummUpOnluyAmplitude(List<double> AmpValue, double Duration);
		private SummaryDataInterHarmonicAll.delegate_SummUpOnluyAmplitude DelgateSummUpOnlyAmplitude;

		/// <summary>
		/// Reset runs here, so every dictionary and _Mode exist before AddAttribute or SummUp is
		/// called.
		/// </summary>
		public SummaryDataInterHarmonicAll(AvgCalculationType AvgType) : base()
		{
			_AvgType = AvgType;
			Reset();
		}

		/// <summary>
		/// Can be called several times; each call adds to the flags and then reselects both
		/// delegates from the full flag set, so the combination in force is decided by all
		/// attributes added so far.
		/// </summary>
		public void AddAttribute(Server.Common.Data.Codes.CodesAttribute Attribute)
		{
			switch (Attribute)
			{
				case CodesAttribute.Base:
					_DoVctor = true;
					// Reset in the constructor already created these dictionaries, so these checks
					// leave the existing instances in place.
					if (_AmplitudeData == null)
					{ _AmplitudeData = new Dictionary<int, List<double>>(); }
					if (_AngleData == null)
					{ _AngleData = new Dictionary<int, List<double>>(); }
					if (_PhasorAngleData == null)
					{ _PhasorAngleData = new Dictionary<int,List<double>>(); }
					break;
				// Min and Max share one flag, so adding either one turns on both the minimum and
				// the maximum tracking.
				case CodesAttribute.Min:
				case CodesAttribute.Max:
					_DoMinMax = true;
					break;
				case CodesAttribute.Avg:
					_DoAvg = true;
					break;
				case CodesAttribute.MinMaxAvg:
					_DoMinMax = true;
					_DoAvg = true;
					break;
				// Any other attribute changes no flag; if no flag is set yet, none of the branches
				// below matches and both delegates stay null, so SummUp then has no accumulator to
				// call.
				default:
					break;
			}

			// Only Vectors
			if (_DoVctor && !_DoMinMax && !_DoAvg)
			{ 
				// The seven branches test mutually exclusive flag combinations, so at most one
				// assigns the delegates on each call.
				DelgateSummUp = SummUpVectors;
				// The same method-group name fills both delegates; C# picks the overload whose
				// parameters match each delegate type, here the four-parameter and the
				// two-parameter SummUpVectors.
				DelgateSummUpOnlyAmplitude = SummUpVectors;
			}
			
			// Onyl MinMax
			if (!_DoVctor && _DoMinMax && !_DoAvg)
			{
				DelgateSummUp = SummUpMinMax;
				DelgateSummUpOnlyAmplitude = SummUpMinMax;
			}

			// Vectors and MinMax
			if (_DoVctor && _DoMinMax && !_DoAvg)
			{
				DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMax);
				DelgateSummUpOnlyAmplitude = new delegate_SummUpOnluyAmplitude(SummUpVectorsAndMinMax);
			}
			
			// Only avg
			if (!_DoVctor && !_DoMinMax && _DoAvg)
			{
				DelgateSummUp = SummUpAvarage;
				DelgateSummUpOnlyAmplitude = SummUpAvarage;
			}
			
			// avg and Vectors
			if (_DoVctor && !_DoMinMax && _DoAvg) 
			{ 
				DelgateSummUp = new delegate_SummUp(SummUpVectorsAndAvg);
				DelgateSummUpOnlyAmplitude = new delegate_SummUpOnluyAmplitude(SummUpVectorsAndAvg);
			}
			
			// avg and MinMax
			if (!_DoVctor && _DoMinMax && _DoAvg)
			{ 
				DelgateSummUp = new delegate_SummUp(SummUpMinMaxAndAvg);
				DelgateSummUpOnlyAmplitude = new delegate_SummUpOnluyAmplitude(SummUpMinMaxAndAvg);
			}
			
			// avg, MinMax and vectors
			if (_DoVctor && _DoMinMax && _DoAvg)
			{
				DelgateSummUp = new delegate_SummUp(SummUpVectorsAndMinMaxAndAvg);
				DelgateSummUpOnlyAmplitude = new delegate_SummUpOnluyAmplitude(SummUpVectorsAndMinMaxAndAvg);
			}
		}

		/// <summary>
		/// Entry point for one sample set; AmpValue, AngValue and PhasorAngValue are parallel lists
		/// with one entry per index.
		/// </summary>
		public void SummUp(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// _Mode is sized only once, from the first AmpValue.Count; every index starts as
			// AllZeros until an accumulator sees a non-zero amplitude for it.
			if (_Mode.Count == 0)
			{ for (Int32 j = 0; j < AmpValue.Count; j++) { _Mode.Add(j, SummaryMode.AllZeros); } }
			
			// Runs the accumulators chosen by AddAttribute; this throws if AddAttribute never set
			// any flag.
			DelgateSummUp(AmpValue, AngValue, PhasorAngValue, Duration);
		}

		// ----------------------------- Summ up Vectors
		protected void SummUpVectors(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// if only one value has come
			if (_AmplitudeData.Count == 0)
			{
				// First call: one list per index is created and receives the first sample.
				// AngValue and PhasorAngValue need at least AmpValue.Count entries.
				for (Int32 i = 0; i < AmpValue.Count; i++)
				{
					double ampvalue = AmpValue[i];
					double angvalue = AngValue[i];
					double phasorangvalue = PhasorAngValue[i];

					// 300 is only the starting capacity; the list still grows past it when more
					// samples arrive.
					List<double> TempAmp = new List<double>(300);
					_AmplitudeData.Add(i, TempAmp);
					_AmplitudeData[i].Add(ampvalue);

					List<double> TempAngle = new List<double>(300);
					_AngleData.Add(i, TempAngle);
					_AngleData[i].Add(angvalue);

					List<double> TempPhasorAngle = new List<double>(300);
					_PhasorAngleData.Add(i, TempPhasorAngle);
					_PhasorAngleData[i].Add(phasorangvalue);

					// The first sample marks an index as StandardData only when its amplitude is a
					// real number other than zero.
					if (!Double.IsNaN(ampvalue) && ampvalue != 0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				// Returning here stops the first sample from being appended a second time by the
				// loop below.
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < AmpValue.Count; i++)
			{
				double ampvalue = AmpValue[i];
				double angvalue = AngValue[i];
				double phasorangvalue = PhasorAngValue[i];

				// Later calls index the lists created on the first call, so an index beyond the
				// first call's count raises KeyNotFoundException.
				_AmplitudeData[i].Add(ampvalue);
				_AngleData[i].Add(angvalue);
				_PhasorAngleData[i].Add(phasorangvalue);

				// Unlike the first call, this test has no NaN check; because NaN != 0 is true, a
				// NaN amplitude also marks the index as StandardData here.
				if (AmpValue[i] != 0)
				{ _Mode[i] = SummaryMode.StandardData; }
			}
		}


		// ----------------------------- Summ up  Min Max

		protected void SummUpMinMax(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// if only one value has come
			if (_MaxValueAmplitude.Count == 0)
			{
				// The loop runs over AngValue.Count, so AmpValue and PhasorAngValue need at least
				// that many entries.
				for (Int32 i = 0; i < AngValue.Count; i++)
				{
					// The seeds are added and then compared at once with the first sample, so
					// after this call each entry holds either the sample or, when the sample is
					// NaN, the seed.
					_MaxValueAmplitude.Add(i, Double.MinValue);
					_MinValueAmplitude.Add(i, Double.MaxValue);

					_MaxValueAngle.Add(i, Double.MinValue);
					_MinValueAngle.Add(i, Double.MaxValue);

					_MaxValuePhasorAngle.Add(i, Double.MinValue);
					_MinValuePhasorAngle.Add(i, Double.MaxValue);

					// Any comparison with NaN is false, so NaN samples never move a min or max; an
					// index that only ever sees NaN keeps its seeds.
					double ampvalue = AmpValue[i];
					double angvalue = AngValue[i];
					double phasorangvalue = PhasorAngValue[i];

					// UPDAMPIMG MAX VALUE
					if (_MaxValueAmplitude[i] < ampvalue)
					{ _MaxValueAmplitude[i] = ampvalue; }

					// UPDAMPIMG MIN VALUE
					if (_MinValueAmplitude[i] > ampvalue)
					{ _MinValueAmplitude[i] = ampvalue; }

					// UPDAMPIMG MAX ANGLE
					if (_MaxValueAngle[i] < angvalue)
					{ _MaxValueAngle[i] = angvalue; }

					// UPDAMPIMG MIN ANGLE
					if (_MinValueAngle[i] > angvalue)
					{ _MinValueAngle[i] = angvalue; }

					// UPDAMPIMG MAX PHASOR ANGLE
					if (_MaxValuePhasorAngle[i] < phasorangvalue)
					{ _MaxValuePhasorAngle[i] = phasorangvalue; }

					// UPDAMPIMG MIN PHASOR ANGLE
					if (_MinValuePhasorAngle[i] > phasorangvalue)
					{ _MinValuePhasorAngle[i] = phasorangvalue; }

					// The mode test is repeated here so that a MinMax-only configuration still
					// marks indices that carry data.
					if (!Double.IsNaN(ampvalue) && ampvalue != 0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				// Without this return the first sample would be compared a second time, which
				// would be harmless but redundant.
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < AngValue.Count; i++)
			{
				// Same updates as on the first call; the seeded entries must already exist for
				// every index.
				double ampvalue = AmpValue[i];
				double angvalue = AngValue[i];
				double phasorangvalue = PhasorAngValue[i];

				// UPDAMPIMG MAX VALUE
				if (_MaxValueAmplitude[i] < ampvalue)
				{ _MaxValueAmplitude[i] = ampvalue; }

				// UPDAMPIMG MIN VALUE
				if (_MinValueAmplitude[i] > ampvalue)
				{ _MinValueAmplitude[i] = ampvalue; }

				// UPDAMPIMG MAX ANGLE
				if (_MaxValueAngle[i] < angvalue)
				{ _MaxValueAngle[i] = angvalue; }

				// UPDAMPIMG MIN ANGLE
				if (_MinValueAngle[i] > angvalue)
				{ _MinValueAngle[i] = angvalue; }

				// UPDAMPIMG MAX PHASOR ANGLE
				if (_MaxValuePhasorAngle[i] < phasorangvalue)
				{ _MaxValuePhasorAngle[i] = phasorangvalue; }

				// UPDAMPIMG MIN PHASOR ANGLE
				if (_MinValuePhasorAngle[i] > phasorangvalue)
				{ _MinValuePhasorAngle[i] = phasorangvalue; }

				// Setting StandardData more than once has no further effect, so running this
				// alongside the other accumulators for the same sample does no harm.
				if (!Double.IsNaN(ampvalue) && ampvalue != 0)
				{ _Mode[i] = SummaryMode.StandardData; }
			}
		}
		// ----------------------------- Summ up avarage

		protected virtual void SummUpAvarage(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// if only one value has come
			if (_SumAmplitudeValues.Count == 0)
			{
				// First call: the weighted sums are created directly from the first sample,
				// including a NaN amplitude, which stores NaN.
				for (Int32 i = 0; i < AmpValue.Count; i++)
				{
					double ampvalue = AmpValue[i];
					double angvalue = AngValue[i];
					double phasorangvalue = PhasorAngValue[i];

					// Weighted by the time the sample covers: amplitude 3 over Duration 0.2 adds 9
					// × 0.2 = 1.8.
					_SumAmplitudeValues.Add(i, ampvalue * ampvalue * Duration);

					// Each angle is weighted by its amplitude, so large components dominate the
					// average direction; amplitude 1 at 0 and 1 at π/2 give sin sum 1 and cos sum
					// 1, whose Atan2 is π/4.
					_AngleSumSin.Add(i, ampvalue * Math.Sin(angvalue));
					_AngleSumCos.Add(i, ampvalue * Math.Cos(angvalue));

					_PhasorAngleSumSin.Add(i, ampvalue * Math.Sin(phasorangvalue));
					_PhasorAngleSumCos.Add(i, ampvalue * Math.Cos(phasorangvalue));

					// Angles do not affect the mode; only the amplitude decides whether an index
					// counts as carrying data.
					if (!Double.IsNaN(ampvalue) && ampvalue != 0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < AmpValue.Count; i++)
			{
				// Later calls read the same three lists by index, so each must have at least
				// AmpValue.Count entries.
				double ampvalue = AmpValue[i];
				double angvalue = AngValue[i];
				double phasorangvalue = PhasorAngValue[i];

				// A NaN amplitude is skipped completely, so it neither adds to the sums nor
				// changes the mode.
				if (!double.IsNaN(ampvalue))
				{
					// A NaN stored by the first call is replaced instead of added to: first
					// amplitude NaN, then 2 over 0.2 s leaves 4 × 0.2 = 0.8 rather than NaN.
					if (Double.IsNaN(_SumAmplitudeValues[i]))
					{ _SumAmplitudeValues[i] = ampvalue * ampvalue * Duration; }
					else
					{ _SumAmplitudeValues[i] += ampvalue * ampvalue * Duration; }

					// avg angle
					if (!Double.IsNaN(angvalue))
					{
						// Angles are checked separately from the amplitude, so a NaN angle leaves
						// both angle sums untouched while the amplitude sum still grows.
						if (Double.IsNaN(_AngleSumSin[i])) { _AngleSumSin[i] = ampvalue * Math.Sin(angvalue); }
						else { _AngleSumSin[i] += ampvalue * Math.Sin(angvalue); }
						if (Double.IsNaN(_AngleSumCos[i])) { _AngleSumCos[i] = ampvalue * Math.Cos(angvalue); }
						else { _AngleSumCos[i] += ampvalue * Math.Cos(angvalue); }
					}

					// avg phasor angle
					if (!Double.IsNaN(phasorangvalue))
					{
						// Same NaN replacement rule as the plain angle sums, applied to the phasor
						// angle.
						if (Double.IsNaN(_PhasorAngleSumSin[i])) { _PhasorAngleSumSin[i] = ampvalue * Math.Sin(phasorangvalue); }
						else { _PhasorAngleSumSin[i] += ampvalue * Math.Sin(phasorangvalue); }
						if (Double.IsNaN(_PhasorAngleSumCos[i])) { _PhasorAngleSumCos[i] = ampvalue * Math.Cos(phasorangvalue); }
						else { _PhasorAngleSumCos[i] += ampvalue * Math.Cos(phasorangvalue); }
					}


					// NaN has already been excluded by the enclosing test, so only a zero
					// amplitude fails this check.
					if (ampvalue != 0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
			}
		}

		// ----------------------------- Summ up Vectors and MinMax
		protected void SummUpVectorsAndMinMax(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// Each accumulator checks its own dictionaries to detect the first call, and mode
			// changes only ever raise an index to StandardData, so the call order does not change
			// the result.
			SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
			SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
		}

		// ----------------------------- Summ up Vectors and Avg
		protected void SummUpVectorsAndAvg(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// Both accumulators receive the same sample set; each creates its own entries on its
			// first call.
			SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
			SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
		}
		
		// ----------------------------- Summ up MinMax and Avg
		protected void SummUpMinMaxAndAvg(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// MinMax then average; as in the other combinations the order does not change the
			// outcome.
			SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
			SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
		}
		
		// ----------------------------- Summ up all three
		protected void SummUpVectorsAndMinMaxAndAvg(List<double> AmpValue, List<double> AngValue, List<double> PhasorAngValue, double Duration)
		{
			// All three accumulators run on the same sample set, each keeping its own first-call
			// state.
			SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
			SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
			SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
		}

		// ------------------------------------------------------
		// ----------------------------- Amplitude Summ up
		public void SummUp(List<double> AmpValue, double Duration)
		{
			// Same mode initialisation as the three-list overload; the shared _Mode is sized from
			// whichever overload runs first.
			if (_Mode.Count == 0)
			{ for (Int32 j = 0; j < AmpValue.Count; j++) { _Mode.Add(j, SummaryMode.AllZeros); } }
			// The delegates are assigned together, so the amplitude-only path always runs the same
			// kinds of accumulation as the three-list path.
			DelgateSummUpOnlyAmplitude(AmpValue, Duration);
		}

		protected void SummUpVectors(List<double> AmpValue, double Duration)
		{
			// if only one value has come
			if (_AmplitudeData.Count == 0)
			{
				// Amplitude-only first call: the angle and phasor angle dictionaries stay empty,
				// so later three-list calls between the same resets would find amplitude entries
				// but no angle entries to index.
				for (Int32 i = 0; i < AmpValue.Count; i++)
				{
					double ampvalue = AmpValue[i];

					List<double> TempAmp = new List<double>(300);
					// The list is registered first and then filled through the dictionary lookup,
					// the same pattern as the three-list version.
					_AmplitudeData.Add(i, TempAmp);
					_AmplitudeData[i].Add(ampvalue);
					
					if (!Double.IsNaN(ampvalue) && ampvalue!=0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < AmpValue.Count; i++)
			{
				double ampvalue = AmpValue[i];
				// Appends to the list created on the first call; indices beyond the first call's
				// count raise KeyNotFoundException.
				_AmplitudeData[i].Add(ampvalue);

				if (!Double.IsNaN(ampvalue) && ampvalue != 0)
				{
					_Mode[i] = SummaryMode.StandardData;
				}
			}
		}
		// ----------------------------- 

		protected void SummUpMinMax(List<double> AmpValue, double Duration)
		{
			// if only one value has come
			if (_MaxValueAmplitude.Count == 0)
			{
				// Only the amplitude min/max are seeded here, so the angle min/max dictionaries
				// stay empty and the angle getters return nothing for them.
				for (Int32 i = 0; i < AmpValue.Count; i++)
				{
					// Same seeds as the three-list path; a NaN first sample leaves the seeds in
					// place.
					_MaxValueAmplitude.Add(i, Double.MinValue);
					_MinValueAmplitude.Add(i, Double.MaxValue);

					double ampvalue = AmpValue[i];

					// UPDAMPIMG MAX VALUE
					if (_MaxValueAmplitude[i] < ampvalue)
					{ _MaxValueAmplitude[i] = ampvalue; }

					// UPDAMPIMG MIN VALUE
					if (_MinValueAmplitude[i] > ampvalue)
					{ _MinValueAmplitude[i] = ampvalue; }
					
					if (!Double.IsNaN(ampvalue) && ampvalue != 0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < AmpValue.Count; i++)
			{
				// NaN comparisons are false, so NaN samples are ignored by the running min and
				// max.
				double ampvalue = AmpValue[i];

				// UPDAMPIMG MAX VALUE
				if (_MaxValueAmplitude[i] < ampvalue)
				{ _MaxValueAmplitude[i] = ampvalue; }

				// UPDAMPIMG MIN VALUE
				if (_MinValueAmplitude[i] > ampvalue)
				{ _MinValueAmplitude[i] = ampvalue; }
				
				if (!Double.IsNaN(ampvalue) && ampvalue !=0)
				{ _Mode[i] = SummaryMode.StandardData; }
			}
		}
		// ----------------------------- Summ up avarage

		protected virtual void SummUpAvarage(List<double> AmpValue, double Duration)
		{
			// if only one value has come
			if (_SumAmplitudeValues.Count == 0)
			{
				// First call: the sum starts at amplitude squared times Duration, NaN included.
				for (Int32 i = 0; i < AmpValue.Count; i++)
				{
					double ampvalue = AmpValue[i];
					// No angle sums are created, so the angle averages in the getters have no
					// entries to work from in this mode.
					_SumAmplitudeValues.Add(i, ampvalue * ampvalue * Duration);
					if (!Double.IsNaN(ampvalue) && ampvalue !=0)
					{ _Mode[i] = SummaryMode.StandardData; }
				}
				return;
			}

			// if multiple values has come
			for (Int32 i = 0; i < _SumAmplitudeValues.Count; i++)
			{
				// The loop runs over the stored count, so AmpValue must be at least that long.
				// There is no NaN test here: a NaN amplitude is added in, and the sum then stays
				// NaN until Reset.
				double ampvalue = AmpValue[i];
				_SumAmplitudeValues[i] += ampvalue * ampvalue * Duration;
				if (!Double.IsNaN(ampvalue) && ampvalue != 0)
				{ _Mode[i] = SummaryMode.StandardData; }
			}
		}

		// ----------------------------- Summ up Vectors and MinMax
		protected void SummUpVectorsAndMinMax(List<double> AmpValue, double Duration)
		{
			// Same order-independent combination as the three-list version.
			SummUpVectors(AmpValue, Duration);
			SummUpMinMax(AmpValue, Duration);
		}

		// ----------------------------- Summ up Vectors and Avg
		protected void SummUpVectorsAndAvg(List<double> AmpValue, double Duration)
		{
			// Vectors then the amplitude average.
			SummUpVectors(AmpValue, Duration);
			SummUpAvarage(AmpValue, Duration);
		}

		// ----------------------------- Summ up MinMax and Avg
		protected void SummUpMinMaxAndAvg(List<double> AmpValue, double Duration)
		{
			// MinMax then the amplitude average.
			SummUpMinMax(AmpValue, Duration);
			SummUpAvarage(AmpValue, Duration);
		}

		// ----------------------------- Summ up all three
		protected void SummUpVectorsAndMinMaxAndAvg(List<double> AmpValue, double Duration)
		{
			// Runs all three amplitude-only accumulators on the same list.
			SummUpVectors(AmpValue, Duration);
			SummUpMinMax(AmpValue, Duration);
			SummUpAvarage(AmpValue, Duration);		
		}

		// ------------------------------------------------------
		// ------------------------------------------------------

		public void Reset()
		{
			// Existing dictionaries are cleared in place rather than replaced, so references
			// handed out earlier through Max and Min see the cleared, empty contents.
			if (_AmplitudeData == null)
			{ _AmplitudeData = new Dictionary<int, List<double>>(512); }
			else
			{ _AmplitudeData.Clear(); }
				
			if (_SumAmplitudeValues == null)
			{ _SumAmplitudeValues = new Dictionary<int, double>(512); }
			else
			{ _SumAmplitudeValues.Clear(); }
			
			if (_MaxValueAmplitude == null)
			{ _MaxValueAmplitude = new Dictionary<int, double>(512); }
			else
			{ _MaxValueAmplitude.Clear(); }
			
			if (_MinValueAmplitude == null)
			{ _MinValueAmplitude = new Dictionary<int, double>(512); }
			else
			{ _MinValueAmplitude.Clear(); }

			if (_AngleData == null)
			{ _AngleData = new Dictionary<int, List<double>>(512); }
			else
			{ _AngleData.Clear(); }
		
			if (_MinValueAngle == null)
			{ _MinValueAngle = new Dictionary<int, double>(512); }
			else
			{ _MinValueAngle.Clear(); }
			
			if (_MaxValueAngle == null)
			{ _MaxValueAngle = new Dictionary<int, double>(512); }
			else
			{ _MaxValueAngle.Clear(); }
			
			if (_AngleSumSin == null)
			{ _AngleSumSin = new Dictionary<int, double>(512); }
			else
			{ _AngleSumSin.Clear(); }
			
			if (_AngleSumCos == null)
			{ _AngleSumCos = new Dictionary<int, double>(512); }
			else
			{ _AngleSumCos.Clear(); }

			if (_PhasorAngleData == null)
			{ _PhasorAngleData = new Dictionary<int, List<double>>(512); }
			else
			{ _PhasorAngleData.Clear(); }
			
			if (_MinValuePhasorAngle == null)
			{ _MinValuePhasorAngle = new Dictionary<int, double>(512); }
			else
			{ _MinValuePhasorAngle.Clear(); }
			
			if (_MaxValuePhasorAngle == null)
			{ _MaxValuePhasorAngle = new Dictionary<int, double>(512); }
			else
			{ _MaxValuePhasorAngle.Clear(); }

			if (_PhasorAngleSumSin == null)
			{ _PhasorAngleSumSin = new Dictionary<int, double>(512); }
			else
			{ _PhasorAngleSumSin.Clear(); }
			
			if (_PhasorAngleSumCos == null)
			{ _PhasorAngleSumCos = new Dictionary<int, double>(512); }
			else
			{ _PhasorAngleSumCos.Clear(); }

			// _Counter is only reset here.
			_Counter = 0;

			// _Mode is replaced by a new dictionary instead of being cleared, so a dictionary
			// obtained earlier through Mode keeps its old entries; the next SummUp fills the new
			// one.
			_Mode = new Dictionary<int, SummaryMode>(8);
			// The status returns to Ok on every reset.
			_Status = SummaryStatus.Ok;
		}

		/// <summary>
		/// Returns the live dictionary, not a copy; its values are still Double.MinValue for
		/// indices with no comparable sample.
		/// </summary>
		public Dictionary<int, double> Max
		{
			get { return _MaxValueAmplitude; }
		}

		/// <summary>
		/// Returns the live dictionary; unfilled indices still hold Double.MaxValue.
		/// </summary>
		public Dictionary<int, double> Min
		{
			get { return _MinValueAmplitude; }
		}

		/// <summary>
		/// The setter replaces the dictionary that SummUp and the getters use, so a replacement
		/// must contain a key for every index they look up.
		/// </summary>
		public Dictionary<int, SummaryMode> Mode
		{
			get { return _Mode; }
			set { _Mode = value; }
		}

		/// <summary>
		/// Set it to the total time covered before reading averages; zero makes every average NaN.
		/// </summary>
		public double DurationInSeconds
		{
			get { return _DurationInSeconds; }
			set { _DurationInSeconds = value; }
		}
		
		/// <summary>
		/// Only Reset and this property change the status.
		/// </summary>
		public SummaryStatus Status { get => _Status; set => _Status = value; }

		// ------------------------------------------------------
		// ------------------------------------------------------
		// ----------------------------- GET BINARY COMPUTED SIGNALS


		public virtual List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
		{
			// Builds one BinaryComputedSignal per index for the group named by Parameter; a group
			// matching none of the three branches returns an empty list.
			List<BinaryComputedSignal> ResList = new List<BinaryComputedSignal>(_AmplitudeData.Count);
			BinaryComputedSignal binarysig;


			// ANGLES
			if (Parameter.Group == CodesGroup.InterHarmonicAngle)
			{
				// Keys come from _AngleData, which only the three-list vector path fills.
				foreach (int HarmonicNumber in _AngleData.Keys)
				{
					binarysig = new BinaryComputedSignal();
					// ToArray copies the list, so later SummUp calls do not change arrays already
					// handed out.
					binarysig.AttributeVectors = _AngleData[HarmonicNumber].ToArray();
					// Reading the min/max dictionaries requires MinMax accumulation to have
					// covered the same indices; otherwise the lookup throws KeyNotFoundException.
					binarysig.MaxValue = _MaxValueAngle[HarmonicNumber];
					binarysig.MinValue = _MinValueAngle[HarmonicNumber];
					SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
					TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
					ResList.Add(binarysig);
				}
			}

			// AMPLITUDE
			if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
			{
				// The amplitude branch also takes its keys from _AngleData, so only indices filled
				// through the three-list SummUp appear.
				foreach (int HarmonicNumber in _AngleData.Keys)
				{
					binarysig = new BinaryComputedSignal();
					binarysig.AttributeVectors = _AmplitudeData[HarmonicNumber].ToArray();
					binarysig.MaxValue = _MaxValueAmplitude[HarmonicNumber];
					binarysig.MinValue = _MinValueAmplitude[HarmonicNumber];
					// The raw weighted sum is passed on without dividing; this lookup needs the
					// average accumulation to have run for the index.
					binarysig.SumTimesDuration = _SumAmplitudeValues[HarmonicNumber];
					SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
					TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
					ResList.Add(binarysig);
				}
			}
			
			// PASOR ANGLE
			if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle)
			{
				// Again keyed by _AngleData; the phasor lists are filled in the same loop, so the
				// index sets match.
				foreach (int HarmonicNumber in _AngleData.Keys)
				{
					binarysig = new BinaryComputedSignal();
					binarysig.AttributeVectors = _PhasorAngleData[HarmonicNumber].ToArray();
					binarysig.MaxValue = _MaxValuePhasorAngle[HarmonicNumber];
					binarysig.MinValue = _MinValuePhasorAngle[HarmonicNumber];
					SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
					TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
					ResList.Add(binarysig);
				}
			}


			// The groups are tested with independent ifs, but a Parameter has a single group, so
			// at most one branch adds signals.
			return ResList;
		}

		/// <summary>
		/// Returns one SummaryComputedSignal per index for the single attribute in Parameter,
		/// leaving out indices with no data or with a NaN result.
		/// </summary>
		public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
		{
			// 50 is only the starting capacity.
			List<SummaryComputedSignal> ResList = new List<SummaryComputedSignal>(50);

			double Temp;

			// ---- ---- AMPLITUDE
			if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
			{
				// Within a matching group, an attribute other than Min, Max or Avg reaches the
				// final else and throws.
				if (Parameter.ParameterAttribute == CodesAttribute.Min)
				{
					foreach (int HarmonicNumber in _MinValueAmplitude.Keys)
					{
						// Indices whose amplitude was zero or NaN in every sample stay AllZeros
						// and produce no signal.
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							// A minimum still equal to its Double.MaxValue seed becomes NaN and is
							// dropped by the check below.
							if (_MinValueAmplitude[HarmonicNumber] != Double.MaxValue)
							{ Temp = _MinValueAmplitude[HarmonicNumber]; }

							// Each signal carries a clone of Parameter with SingleHarmonicNumber
							// set to the index; the clone must be a SingleHarmonicCode or the cast
							// throws.
							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Max)
				{
					// Mirror of the minimum branch, with Double.MinValue as the seed.
					foreach (int HarmonicNumber in _MaxValueAmplitude.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							if (_MaxValueAmplitude[HarmonicNumber] != Double.MinValue)
							{ Temp = _MaxValueAmplitude[HarmonicNumber]; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}

				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
				{
					// Temp is reassigned on every path inside the loop, so no value carries over
					// from a previous index.
					Temp = Double.NaN;
					foreach (int HarmonicNumber in _SumAmplitudeValues.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							// A zero duration gives NaN, so no averages are emitted until
							// DurationInSeconds has been set.
							if (DurationInSeconds != 0)
							{
								// CALCULATE AVG
								switch (_AvgType)
								{
									// Amplitude 3 for 0.2 s and 4 for 0.2 s give a sum of 1.8 +
									// 3.2 = 5.0; with DurationInSeconds 0.4 this yields 12.5.
									case AvgCalculationType.Arithmetic:
										Temp = _SumAmplitudeValues[HarmonicNumber] / DurationInSeconds;
										break;
									// The same sum gives sqrt(5.0 / 0.4) = sqrt(12.5) ≈ 3.536.
									case AvgCalculationType.RMS:
										Temp = _SumAmplitudeValues[HarmonicNumber] / _DurationInSeconds;
										Temp = Math.Sqrt(Temp);
										break;
									// Reached only if _AvgType holds a value other than Arithmetic
									// or RMS.
									default:
										// CANNOT GET HERE
										throw new NotSupportedException();
								}
							}
							else
							{ Temp = Double.NaN; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}

				}
				else
				{ throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString()); }
			}
			// ---- ---- ANGLE
			if (Parameter.Group == CodesGroup.InterHarmonicAngle)
			{
				// The angle branches follow the amplitude ones but read the angle dictionaries.
				if (Parameter.ParameterAttribute == CodesAttribute.Min)
				{
					foreach (int HarmonicNumber in _MinValueAngle.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							// The extra NaN test drops indices whose stored angle bound is NaN as
							// well as those still holding the seed.
							if (_MinValueAngle[HarmonicNumber] != Double.MaxValue && !Double.IsNaN(_MinValueAngle[HarmonicNumber]))
							{
								Temp = _MinValueAngle[HarmonicNumber];

								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Max)
				{
					foreach (int HarmonicNumber in _MaxValueAngle.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							if (_MaxValueAngle[HarmonicNumber] != Double.MinValue && !Double.IsNaN(_MaxValueAngle[HarmonicNumber]))
							{
								Temp = _MaxValueAngle[HarmonicNumber];

								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
				{
					
					Temp = Double.NaN;
					// Keys come from _AngleSumSin, which only the three-list average accumulation
					// fills.
					foreach (int HarmonicNumber in _AngleSumSin.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							double AngleSin = _AngleSumSin[HarmonicNumber];
							double AngleCos = _AngleSumCos[HarmonicNumber];
							// Atan2 of the weighted sine and cosine sums gives the direction of
							// the summed phasors; with sums 1 and 1 the result is π/4. Sums of
							// exactly 0 and 0 give 0, not NaN.
							Temp = Math.Atan2(AngleSin, AngleCos);
							Temp = MathProcessor.GetAngleBetweenZeroAnd2PI(Temp);
							// Results equal to either extreme double are treated as missing and
							// dropped.
							if (Temp == Double.MaxValue || Temp == Double.MinValue) { Temp = Double.NaN; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else
				{ throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString()); }

			}
			// ---- ---- PHASOT ANGLE
			if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle)
			{
				if (Parameter.ParameterAttribute == CodesAttribute.Min)
				{
					// Keys come from the plain angle minimum dictionary; SummUpMinMax fills it in
					// the same loop as the phasor one, so the index sets match.
					foreach (int HarmonicNumber in _MinValueAngle.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							// Only the seed is filtered here; the phasor minimum itself is not
							// tested for NaN before this check.
							if (_MinValuePhasorAngle[HarmonicNumber] != Double.MaxValue)
							{ Temp = _MinValuePhasorAngle[HarmonicNumber]; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Max)
				{
					foreach (int HarmonicNumber in _MaxValuePhasorAngle.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							Temp = Double.NaN;
							if (_MaxValuePhasorAngle[HarmonicNumber] != Double.MinValue)
							{ Temp = _MaxValuePhasorAngle[HarmonicNumber]; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else if (Parameter.ParameterAttribute == CodesAttribute.Avg)
				{
					Temp = Double.NaN;
					// Same vector averaging as the angle branch, using the phasor sums.
					foreach (int HarmonicNumber in _PhasorAngleSumSin.Keys)
					{
						if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
						{
							double AngleSin = _PhasorAngleSumSin[HarmonicNumber];
							double AngleCos = _PhasorAngleSumCos[HarmonicNumber];

							// Atan2 followed by the same normalisation and extreme-value check as
							// for the plain angles.
							Temp = Math.Atan2(AngleSin, AngleCos);
							Temp = MathProcessor.GetAngleBetweenZeroAnd2PI(Temp);
							if (Temp == Double.MaxValue || Temp == Double.MinValue) { Temp = Double.NaN; }

							if (!Double.IsNaN(Temp))
							{
								SingleHarmonicCode TempParamaterCode = (SingleHarmonicCode)Parameter.Clone();
								TempParamaterCode.SingleHarmonicNumber = HarmonicNumber;
								SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode, Temp);
								ResList.Add(newsig);
							}
						}
					}
				}
				else
				{ throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString()); }

			}

			// Empty when Parameter's group is none of the three inter-harmonic groups.
			return ResList;
		}

		/// <summary>
		/// For each index with data, emits three signals (Max, Min, Avg) in that order, setting
		/// ParameterAttribute on each clone; unlike the single-attribute method, NaN values are
		/// kept in the list.
		/// </summary>
		public virtual List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
		{
			// 3 is only the starting capacity; the list grows by three per emitted index.
			List<SummaryComputedSignal> ResList = new List<SummaryComputedSignal>(3);

			double Temp;

			if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
			{
				foreach (int HarmonicNumber in _MinValueAmplitude.Keys)
				{
					// Keys come from the amplitude minimum dictionary, so MinMax accumulation
					// decides which indices appear.
					if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
					{
						// MAX
						Temp = Double.NaN;
						// A maximum still at its seed is sent as NaN instead of being left out.
						if (_MaxValueAmplitude[HarmonicNumber] != Double.MinValue)
						{ Temp = _MaxValueAmplitude[HarmonicNumber]; }

						// Each signal gets its own clone, so changing the attribute on one does
						// not affect the others or Parameter.
						SingleHarmonicCode TempParamaterCode1 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode1.ParameterAttribute = CodesAttribute.Max;
						TempParamaterCode1.SingleHarmonicNumber = HarmonicNumber;
						SummaryComputedSignal newsig = new SummaryComputedSignal(TempParamaterCode1, Temp);
						ResList.Add(newsig);

						// MIN
						Temp = Double.NaN;
						if (_MinValueAmplitude[HarmonicNumber] != Double.MaxValue)
						{ Temp = _MinValueAmplitude[HarmonicNumber]; }

						SingleHarmonicCode TempParamaterCode2 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode2.ParameterAttribute = CodesAttribute.Min;
						TempParamaterCode2.SingleHarmonicNumber = HarmonicNumber;
						SummaryComputedSignal newsig2 = new SummaryComputedSignal(TempParamaterCode2, Temp);
						ResList.Add(newsig2);

						// AVG
						SingleHarmonicCode TempParamaterCode3 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode3.ParameterAttribute = CodesAttribute.Avg;
						TempParamaterCode3.SingleHarmonicNumber = HarmonicNumber;
						Temp = Double.NaN;

						// With a zero duration the average stays NaN; otherwise the sum must exist
						// for the index, which requires average accumulation.
						if (DurationInSeconds != 0)
						{
							// CALCULATE AVG
							switch (_AvgType)
							{
								case AvgCalculationType.Arithmetic:
									// Same formulas as in GetSummaryComputedSignalAllHarmonics:
									// the sum 5.0 over 0.4 s gives 12.5, or 3.536 for RMS.
									Temp = _SumAmplitudeValues[HarmonicNumber] / _DurationInSeconds;
									break;
								case AvgCalculationType.RMS:
									Temp = _SumAmplitudeValues[HarmonicNumber] / _DurationInSeconds;
									Temp = Math.Sqrt(Temp);
									break;
								default:
									// CANNOT GET HERE
									throw new NotSupportedException();
							}
						}
						// Treats results equal to either extreme double as missing.
						if (Temp == Double.MaxValue || Temp == Double.MinValue) { Temp = Double.NaN; }

						SummaryComputedSignal newsig3 = new SummaryComputedSignal(TempParamaterCode3, Temp);
						ResList.Add(newsig3);
					}
				}
			}
			if (Parameter.Group == CodesGroup.InterHarmonicAngle)
			{
				// Keys come from the angle minimum dictionary, and the average lookups below also
				// need the angle sums for each key.
				foreach (int HarmonicNumber in _MinValueAngle.Keys)
				{
					if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
					{
						// MAX
						Temp = Double.NaN;
						if (_MaxValueAngle[HarmonicNumber] != Double.MinValue)
						{ Temp = _MaxValueAngle[HarmonicNumber]; }

						SingleHarmonicCode TempParamaterCode1 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode1.ParameterAttribute = CodesAttribute.Max;
						TempParamaterCode1.SingleHarmonicNumber = HarmonicNumber;
						
						SummaryComputedSignal newsig1 = new SummaryComputedSignal(TempParamaterCode1, Temp);
						ResList.Add(newsig1);
						// MIN
						Temp = Double.NaN;
						if (_MinValueAngle[HarmonicNumber] != Double.MaxValue)
						{ Temp = _MinValueAngle[HarmonicNumber]; }

						SingleHarmonicCode TempParamaterCode2 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode2.ParameterAttribute = CodesAttribute.Min;
						TempParamaterCode2.SingleHarmonicNumber = HarmonicNumber;
						SummaryComputedSignal newsig2 = new SummaryComputedSignal(TempParamaterCode2, Temp);
						ResList.Add(newsig2);

						// AVG
						SingleHarmonicCode TempParamaterCode3 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode3.ParameterAttribute = CodesAttribute.Avg;
						TempParamaterCode3.SingleHarmonicNumber = HarmonicNumber;
						Temp = Double.NaN;
						
						// CALCULATE AVG
						double AngleSin = _AngleSumSin[HarmonicNumber];
						double AngleCos = _AngleSumCos[HarmonicNumber];
						// Weighted vector average of the angles; sin sum 1 and cos sum 1 give π/4
						// before normalisation.
						Temp = Math.Atan2(AngleSin, AngleCos);
						Temp = MathProcessor.GetAngleBetweenZeroAnd2PI(Temp);
						if (Temp == Double.MaxValue || Temp == Double.MinValue) { Temp = Double.NaN; }

						SummaryComputedSignal newsig3 = new SummaryComputedSignal(TempParamaterCode3, Temp);
						ResList.Add(newsig3);
					}
				}
			}
			if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle)
			{
				// Keyed by the plain angle minimum dictionary, which shares its index set with the
				// phasor minimum when both are filled by the same SummUpMinMax call.
				foreach (int HarmonicNumber in _MinValueAngle.Keys)
				{
					if (_Mode[HarmonicNumber] != SummaryMode.AllZeros)
					{
						// MAX
						Temp = Double.NaN;
						if (_MaxValuePhasorAngle[HarmonicNumber] != Double.MinValue)
						{ Temp = _MaxValuePhasorAngle[HarmonicNumber]; }

						SingleHarmonicCode TempParamaterCode1 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode1.ParameterAttribute = CodesAttribute.Max;
						TempParamaterCode1.SingleHarmonicNumber = HarmonicNumber;
						
						SummaryComputedSignal newsig1 = new SummaryComputedSignal(TempParamaterCode1, Temp);
						ResList.Add(newsig1);
						// MIN
						Temp = Double.NaN;
						if (_MinValuePhasorAngle[HarmonicNumber] != Double.MaxValue)
						{ Temp = _MinValuePhasorAngle[HarmonicNumber]; }

						SingleHarmonicCode TempParamaterCode2 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode2.ParameterAttribute = CodesAttribute.Min;
						TempParamaterCode2.SingleHarmonicNumber = HarmonicNumber;
						SummaryComputedSignal newsig2 = new SummaryComputedSignal(TempParamaterCode2, Temp);
						ResList.Add(newsig2);
						
						// AVG
						SingleHarmonicCode TempParamaterCode3 = (SingleHarmonicCode)Parameter.Clone();
						TempParamaterCode3.ParameterAttribute = CodesAttribute.Avg;
						TempParamaterCode3.SingleHarmonicNumber = HarmonicNumber;
						Temp = Double.NaN;
						
						// CALCULATE AVG
						
						double AngleSin = _PhasorAngleSumSin[HarmonicNumber];
						double AngleCos = _PhasorAngleSumCos[HarmonicNumber];
						// Same vector averaging as above, using the phasor sums.
						Temp = Math.Atan2(AngleSin, AngleCos);
						Temp = MathProcessor.GetAngleBetweenZeroAnd2PI(Temp);
						if (Temp == Double.MaxValue || Temp == Double.MinValue) { Temp = Double.NaN; }
						SummaryComputedSignal newsig3 = new SummaryComputedSignal(TempParamaterCode3, Temp);
						ResList.Add(newsig3);
					}

				}
			}
			
			// Empty when the group matches none of the three branches or every index is still
			// AllZeros.
			return ResList;
		}

		public BinaryComputedSignal GetBinaryComputedSignal(Server.Common.Data.Codes.ParameterCode Parameter)
		{
			// Single-signal requests are not served by this class; callers use the all-harmonics
			// and all-attributes methods.
			throw new NotSupportedException();
		}

		public SummaryComputedSignal GetSummaryComputedSignal(Server.Common.Data.Codes.ParameterCode Parameter)
		{
			// Throws for every call, like GetBinaryComputedSignal.
			throw new NotSupportedException();
		}
	}
}
