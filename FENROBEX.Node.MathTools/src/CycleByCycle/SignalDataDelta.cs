/*
 * Combines two phase-to-neutral wye signals into one line-to-line signal, both cycle by cycle and
 * over a whole chunk of cycles. The constructor or InitializeData merges the two lines' sorted
 * harmonic orders into one list and builds index maps that record, for each order, whether both
 * lines carry it or only one, and where its result goes. UpdateRealAndImageVectors uses these maps
 * to write the difference phasors for the current cycle, and NextCycle steps both lines and
 * rebuilds those phasors when their harmonic data changes. CalculateHarmonics walks each line's
 * run-length harmonic streams over the chunk, splitting runs so every segment is constant, and
 * fills per-order dictionaries of RMS and percentage-of-fundamental results with min, max and
 * time-weighted sums. SummUpHarmonics then copies those dictionaries into the summary objects, so
 * it must follow CalculateHarmonics for the same chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Line-to-line signal built from two phase-to-neutral signals. Each harmonic phasor is the
    /// plus-line phasor minus the minus-line phasor. A harmonic present on only one line counts as
    /// zero on the other line.
    /// </summary>
    public sealed class SignalDataDelta : SignalDataBase
    {
        /// <summary>
        /// Source signal whose phasors are added with a plus sign. Its cycle count, frequency data,
        /// voltage/current kind, nominal and run-length harmonic streams are read throughout this
        /// class. Reset sets it to null, so every member that reads it fails until InitializeData
        /// supplies a new line.
        /// </summary>
        private SignalDataWye _PlusLine;
        /// <summary>
        /// Source signal whose phasors are subtracted. Each minus-only harmonic enters the delta
        /// with a negative sign. Like the plus line, it is set to null by Reset and replaced by
        /// InitializeData.
        /// </summary>
        private SignalDataWye _MinusLine;
        /// <summary>
        /// The delta's own cycle counter. NextCycle compares it with each line's CurrentCycle to
        /// decide whether that line still needs stepping. IsFirstCycle and IsLastCycle are also
        /// judged against it.
        /// </summary>
        private int _CurrentCycle;
        /// <summary>
        /// The next three pairs of arrays hold indices into each wye line's own harmonic list. The
        /// common pair is for harmonics both lines carry; the active pairs are for harmonics only
        /// one line carries.
        /// </summary>
        private int[] _PlusIntersectHarmonicList;   //משותפות +
        /// <summary>
        /// Entry p here and entry p of the plus common array describe the same harmonic order. Each
        /// value is a position in its own line's list, so the two values can differ when one line
        /// carries extra orders before it.
        /// </summary>
        private int[] _MinusIntersectHarmonicList;  //משותפות -
        /// <summary>
        /// For orders only the plus line carries. Each value is a position in the plus line's
        /// HarmonicList and Real/Image arrays, and its merged-list position is stored at the same
        /// index of _PlusActiveHarmonicListPlace.
        /// </summary>
        private int[] _PlusActiveHarmonicList;   //מיוחדות +
        /// <summary>
        /// Minus-only counterpart of the plus-only array. Its values index the minus line's own
        /// arrays, and its merged positions are stored in _MinusActiveHarmonicListPlace.
        /// </summary>
        private int[] _MinusActiveHarmonicList;    //מיוחדות -
        /// <summary>
        /// Each "Place" array gives, for the matching entry above, the index into the merged
        /// _HarmonicList, so results land in the right bin of _Real and _Image.
        /// </summary>
        private int[] _IntersectHarmonicListPlace;
        /// <summary>
        /// Merged-list positions for the plus-only orders. These are the bins of _Real/_Image that
        /// receive the plus phasor alone.
        /// </summary>
        private int[] _PlusActiveHarmonicListPlace;
        /// <summary>
        /// Merged-list positions for the minus-only orders. These are the bins that receive the
        /// negated minus phasor.
        /// </summary>
        private int[] _MinusActiveHarmonicListPlace;
        /// <summary>
        /// Sum of cycle durations, filled by CalculateHarmonics and copied into every summary as
        /// DurationInSeconds.
        /// </summary>
        private double _ChunkDuration;
        /// <summary>
        /// Duration of each cycle of the chunk, indexed from 0, with NumberOfCycles entries. Every
        /// segment loop in CalculateHarmonics sums entries from it, so sums are weighted by seconds
        /// rather than by cycle count. Reset sets it to null until the next CalculateHarmonics.
        /// </summary>
        private double[] _DurationVector;
        /// <summary>
        /// The RMS dictionaries are keyed by harmonic order: 0 is DC, 1 is the fundamental, and
        /// other keys are the order itself. Dictionary.Add throws on a duplicate key, so each order
        /// may be added only once per calculation.
        /// </summary>
        private Dictionary<int, double[]> _HarmonicsRMSVecotr;
        /// <summary>
        /// Per order, Σ(RMS² × seconds) over the chunk. Dividing by _ChunkDuration and taking the
        /// square root gives the time-averaged RMS for that order.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSSumTimeDuration;
        /// <summary>
        /// Per order, the largest segment RMS. The value stays at double.MinValue if no segment was
        /// processed.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSMaxValue;
        /// <summary>
        /// Per order, the smallest segment RMS. The value stays at double.MaxValue if no segment
        /// was processed.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSMinValue;
        /// <summary>
        /// Percentage-of-fundamental results, with the same keys as the RMS dictionaries. They hold
        /// NaN where no fundamental was available.
        /// </summary>
        private Dictionary<int, double[]> _HarmonicsRMSPerVecotr;
        /// <summary>
        /// Per order, Σ(percent × seconds), a linear sum rather than a squared one. The value is
        /// NaN when any segment's percentage was NaN, or when it is set to NaN directly because no
        /// fundamental exists.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSPerSumTimeDuration;
        /// <summary>
        /// Per order, the largest segment percentage. NaN segments never change it, because
        /// comparisons with NaN are false.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSPerMaxValue;
        /// <summary>
        /// Per order, the smallest segment percentage. As with the maximum, NaN segments are
        /// skipped by the comparison.
        /// </summary>
        private Dictionary<int, double> _HarmonicsRMSPerMinValue;

        /// <summary>
        /// The merged harmonic list, nominal frequency, topology and time span all come from the
        /// plus line. The base class therefore sees the sorted union of both lines' harmonic
        /// orders.
        /// </summary>
        public SignalDataDelta(SignalDataWye PlusLine, SignalDataWye MinusLine)
            : base(UnionList(PlusLine.HarmonicList, MinusLine.HarmonicList), PlusLine.FrequencyNominal, PlusLine.Topology, PlusLine.SignalStartTime, PlusLine.SignalEndTime)
        {
            // Stored before the merge walk below, which reads both lines' HarmonicList through
            // these fields.
            _PlusLine = PlusLine;
            // The minus line's list is read through this field in the same walk, so it must be
            // assigned first as well.
            _MinusLine = MinusLine;
            // The array sizes below rely on the intersection counting each shared order once, so
            // that plus-only count = plus length - common count (and likewise for minus).
            int[] ih = IntersectList(PlusLine.HarmonicList, MinusLine.HarmonicList);
            // Common-pair arrays share one length, so index p of each array describes the same
            // order.
            _PlusIntersectHarmonicList = new int[ih.Length];
            _MinusIntersectHarmonicList = new int[ih.Length];
            // Example: plus {0,1,3} with common {1} gives 3 - 1 = 2 plus-only slots.
            _PlusActiveHarmonicList = new int[PlusLine.HarmonicList.Length - ih.Length];
            _MinusActiveHarmonicList = new int[MinusLine.HarmonicList.Length - ih.Length];
            _IntersectHarmonicListPlace = new int[ih.Length];
            _PlusActiveHarmonicListPlace = new int[PlusLine.HarmonicList.Length - ih.Length];
            _MinusActiveHarmonicListPlace = new int[MinusLine.HarmonicList.Length - ih.Length];
            // PIp, Pap and Map are write cursors into the common, plus-only and minus-only arrays.
            // Pp and Mp are read cursors into the plus and minus HarmonicList.
            int PIp = 0;
            int Pap = 0;
            int Map = 0;
            int Pp = 0;
            int Mp = 0;

            // Merge walk over the sorted union. It assumes both wye harmonic lists are ascending
            // with no duplicates, so each union entry matches the next unconsumed entry of one
            // line or both. Example: plus {0,1,3} and minus {1,5} give union {0,1,3,5}; common {1}
            // lands at place 1, plus-only {0,3} at places 0 and 2, minus-only {5} at place 3.
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                // The common case must be tested first. Otherwise a shared order would be consumed
                // by the minus-only branch and the plus cursor would fall out of step.
                if (Pp < _PlusLine.HarmonicList.Length && _HarmonicList[i] == _PlusLine.HarmonicList[Pp]
                    && Mp < _MinusLine.HarmonicList.Length && _HarmonicList[i] == _MinusLine.HarmonicList[Mp])
                {
                    // Records where the shared order sits in each line's own list. Both read
                    // cursors then move past it together.
                    _PlusIntersectHarmonicList[PIp] = Pp;
                    _MinusIntersectHarmonicList[PIp] = Mp;
                    // i is the bin in the merged list that will hold plus minus minus for this
                    // order.
                    _IntersectHarmonicListPlace[PIp] = i;
                    PIp++;
                    Pp++;
                    Mp++;
                }
                else if (Mp < _MinusLine.HarmonicList.Length && _HarmonicList[i] == _MinusLine.HarmonicList[Mp])
                {
                    // The order belongs only to the minus line. Only the minus read cursor
                    // advances, so the plus cursor still waits at its next order.
                    _MinusActiveHarmonicList[Map] = Mp;
                    _MinusActiveHarmonicListPlace[Map] = i;
                    Map++;
                    Mp++;
                }
                else
                {
                    // Reached when the order matches neither the common case nor the minus line.
                    // With both lists ascending and the union built from them, the order is then
                    // the plus line's next entry.
                    _PlusActiveHarmonicList[Pap] = Pp;
                    _PlusActiveHarmonicListPlace[Pap] = i;
                    Pap++;
                    Pp++;
                }
            }

            // The delta phasors are already scaled by each line's nominal in
            // UpdateRealAndImageVectors, so this signal's own stored nominal is unity.
            _NominalDouble = 1.0;
            _NominalFloat = 1.0f;
            // The delta starts at cycle 0. NextCycle compares this against each line's cycle to
            // decide whether to step it.
            _CurrentCycle = 0;
            // Fills _Real/_Image for cycle 0 now that the index maps exist. It must run after the
            // maps are built.
            UpdateRealAndImageVectors();
            // The result dictionaries start empty. CalculateHarmonics clears and refills them on
            // each call, and the SummUp methods read them.
            _HarmonicsRMSVecotr = new Dictionary<int, double[]>();
            _HarmonicsRMSSumTimeDuration = new Dictionary<int, double>();
            _HarmonicsRMSMinValue = new Dictionary<int, double>();
            _HarmonicsRMSMaxValue = new Dictionary<int, double>();
            _HarmonicsRMSPerVecotr = new Dictionary<int, double[]>();
            _HarmonicsRMSPerSumTimeDuration = new Dictionary<int, double>();
            _HarmonicsRMSPerMaxValue = new Dictionary<int, double>();
            _HarmonicsRMSPerMinValue = new Dictionary<int, double>();
        }   

        /// <summary>
        /// Moves the delta to the next cycle. A wye line is advanced only when it is behind, so a
        /// line already advanced elsewhere is not stepped twice. The phasors are rebuilt only when
        /// either line's harmonic data changed for this cycle.
        /// </summary>
        public override void NextCycle()
        {
            // The delta's cycle moves first. Each line is then compared with it to decide whether
            // it still lags.
            _CurrentCycle++;
            // When the plus line was already stepped by another consumer sharing it, its cycle
            // equals _CurrentCycle and it is left alone.
            if (_PlusLine.CurrentCycle < _CurrentCycle)
            {
                _PlusLine.NextCycle();
            }
            // The same catch-up test applies to the minus line, which may be shared with another
            // delta.
            if (_MinusLine.CurrentCycle < _CurrentCycle)
            {
                _MinusLine.NextCycle();
            }
            // When neither line changed its harmonic data this cycle, _Real/_Image from the
            // previous cycle remain valid and are kept.
            if (_PlusLine.IsHarmonicCycleChanged || _MinusLine.IsHarmonicCycleChanged)
            {
                // Cached results from the previous harmonic data are dropped before the vectors
                // are rebuilt.
                InvalidateComputedParameters();
                UpdateRealAndImageVectors();
            }
        }
        public override bool IsFirstCycle
        {
            // True only while the delta's own counter is 0, independent of where the lines are.
            get { return (CurrentCycle == 0); }
        }
        public override bool IsLastCycle
        {
            // With NumberOfCycles = 10 this is true at cycle 9. NumberOfCycles comes from the plus
            // line.
            get { return (CurrentCycle == NumberOfCycles - 1); }
        }
        /// <summary>
        /// Cycle count and timing follow the plus line. Both lines are expected to span the same
        /// cycles.
        /// </summary>
        public override int NumberOfCycles
        {
            // The minus line's cycle count is not consulted. CalculateHarmonics sizes its duration
            // vector and cycle loops from this value.
            get { return _PlusLine.NumberOfCycles; }
        }
        /// <summary>
        /// Writes the delta phasor for every bin of the merged list. Common bins get plus - minus,
        /// plus-only bins get plus, and minus-only bins get -minus. Each line's value is scaled by
        /// that line's nominal.
        /// </summary>
        public unsafe void UpdateRealAndImageVectors()
        {
            int ActiveBins = 0;
            // Both sets of arrays are pinned so that raw pointers can index them in the voltage
            // loop. The pointers are valid only inside these blocks.
            fixed (double* xr = _Real, xi = _Image)
            {
                // The source arrays are pinned as well. They are read through yr/yi for plus and
                // zr/zi for minus.
                fixed (double* yr = _PlusLine.Real, yi = _PlusLine.Image, zr = _MinusLine.Real, zi = _MinusLine.Image)
                {
                    // The kind comes from the plus line, so both lines are taken to be of the same
                    // kind.
                    switch (VoltageCurrent)
                    {
                        // Voltage: the line-to-line phasor is the plain difference of the two
                        // scaled phase phasors.
                        case VoltageCurrent.Voltage:
                            // The common bins get both terms subtracted.
                            for (int p = 0; p < _PlusIntersectHarmonicList.Length; p++)
                            {
                                // h is the merged bin, bh the plus line's index and dh the minus
                                // line's index for the same order.
                                int h = _IntersectHarmonicListPlace[p];
                                int bh = _PlusIntersectHarmonicList[p];
                                int dh = _MinusIntersectHarmonicList[p];
                                // Example: plus nominal 230, yr = 1.0, minus nominal 230, zr =
                                // -0.5 gives 230 - (-115) = 345.
                                xr[h] = _PlusLine.NominalDouble * yr[bh] - _MinusLine.NominalDouble * zr[dh];
                                xi[h] = _PlusLine.NominalDouble * yi[bh] - _MinusLine.NominalDouble * zi[dh];
                                ActiveBins++;
                            }
                            // Plus-only orders take the plus phasor unchanged, because the minus
                            // line contributes zero there.
                            for (int p = 0; p < _PlusActiveHarmonicList.Length; p++)
                            {
                                int h = _PlusActiveHarmonicListPlace[p];
                                int ph = _PlusActiveHarmonicList[p];
                                // Only the plus nominal scales this bin.
                                xr[h] = _PlusLine.NominalDouble * yr[ph];
                                xi[h] = _PlusLine.NominalDouble * yi[ph];
                                ActiveBins++;
                            }
                            // Minus-only orders keep only the subtracted term, hence the leading
                            // minus sign.
                            for (int p = 0; p < _MinusActiveHarmonicList.Length; p++)
                            {
                                int h = _MinusActiveHarmonicListPlace[p];
                                int mh = _MinusActiveHarmonicList[p];
                                // Example: minus nominal 230 and zr = 0.2 give -46.
                                xr[h] = -_MinusLine.NominalDouble * zr[mh];
                                xi[h] = -_MinusLine.NominalDouble * zi[mh];
                                ActiveBins++;
                            }
                            break;
                        // Current: the same difference divided by 3. Example: phase currents 3∠0
                        // and 3∠180 give (3-(-3))/3 = 2.
                        case VoltageCurrent.Current:
                            // This branch indexes the managed arrays directly rather than the
                            // pinned pointers. The arithmetic is the voltage one divided by 3.
                            for (int p = 0; p < _PlusIntersectHarmonicList.Length; p++)
                            {
                                // The common bin is (plus × nominal − minus × nominal) / 3,
                                // written to the merged bin _IntersectHarmonicListPlace[p].
                                _Real[_IntersectHarmonicListPlace[p]] = (_PlusLine.NominalDouble * _PlusLine.Real[_PlusIntersectHarmonicList[p]] - _MinusLine.NominalDouble * _MinusLine.Real[_MinusIntersectHarmonicList[p]]) / 3.0;
                                _Image[_IntersectHarmonicListPlace[p]] = (_PlusLine.NominalDouble * _PlusLine.Image[_PlusIntersectHarmonicList[p]] - _MinusLine.NominalDouble * _MinusLine.Image[_MinusIntersectHarmonicList[p]]) / 3.0;
                                ActiveBins++;
                            }
                            for (int p = 0; p < _PlusActiveHarmonicList.Length; p++)
                            {
                                // Plus-only current bin: the plus term alone, scaled and divided
                                // by 3.
                                _Real[_PlusActiveHarmonicListPlace[p]] = (_PlusLine.NominalDouble * _PlusLine.Real[_PlusActiveHarmonicList[p]]) / 3.0;
                                _Image[_PlusActiveHarmonicListPlace[p]] = (_PlusLine.NominalDouble * _PlusLine.Image[_PlusActiveHarmonicList[p]]) / 3.0;
                                ActiveBins++;
                            }
                            for (int p = 0; p < _MinusActiveHarmonicList.Length; p++)
                            {
                                // Minus-only current bin: the negated minus term, divided by 3.
                                _Real[_MinusActiveHarmonicListPlace[p]] = (-_MinusLine.NominalDouble * _MinusLine.Real[_MinusActiveHarmonicList[p]]) / 3.0;
                                _Image[_MinusActiveHarmonicListPlace[p]] = (-_MinusLine.NominalDouble * _MinusLine.Image[_MinusActiveHarmonicList[p]]) / 3.0;
                                ActiveBins++;
                            }
                            break;
                        // Only voltage and current signals can be combined. Any other kind throws.
                        default:
                            // Thrown while still inside the fixed blocks. The pinning ends as the
                            // exception leaves them.
                            throw new NotSupportedException();
                    }
                }
            }
        }
        public override VoltageCurrent VoltageCurrent
        {
            // Taken from the plus line only. It selects the formula in UpdateRealAndImageVectors
            // and the /3 scaling in CalculateHarmonics.
            get { return _PlusLine.VoltageCurrent; }
        }
        public override int CurrentCycle
        {
            // Returns the delta's own counter, which can differ from the lines' counters while
            // NextCycle is catching them up.
            get { return _CurrentCycle; }
        }
        public override double Frequency
        {
            // Frequency follows the plus line alone.
            get { return _PlusLine.Frequency; }
        }
        public override double CycleDuration
        {
            // Read from the plus line's frequency data for its current cycle. CalculateHarmonics
            // moves that same object with ResetValues/NextCycle, so this value reflects wherever
            // that walk left it.
            get { return _PlusLine.FrequencyData.CurrentCycleDuration; }
        }
        public override bool IsHarmonicCycleChanged
        {
            // True if either source changed. A change on only one line still alters the difference
            // phasors.
            get { return _PlusLine.IsHarmonicCycleChanged || _MinusLine.IsHarmonicCycleChanged; }
        }
        public override bool IsFrequencyCycleChanged
        {
            // Either line's frequency change marks the delta as changed.
            get { return (_PlusLine.IsFrequencyCycleChanged || _MinusLine.IsFrequencyCycleChanged); }
        }
        /// <summary>
        /// A line-to-line voltage nominal is the phase nominal times √3, e.g. 230 → about 398.4.
        /// Current keeps the phase nominal.
        /// </summary>
        public override double NominalDouble
        {
            get
            {
                if (VoltageCurrent == VoltageCurrent.Voltage)
                {
                    // Only the plus line's nominal is used. The minus nominal does not enter the
                    // reported value.
                    return _PlusLine.NominalDouble * Math.Sqrt(3.0);
                }
                return _PlusLine.NominalDouble;
            }
        }
        public override double NominalDoubleForPower
        {
            get
            {
                // Constant for both voltage and current, unlike NominalDouble, which applies √3 to
                // voltage.
                return 1.0;
            }
        }
        /// <summary>
        /// Returns 0 when the merged list has no fundamental, so callers get no index exception.
        /// </summary>
        public override double FundamentalReal
        {
            get
            {
                // IndexOfFirstHarmonic here is the base class's position in the merged list, so it
                // indexes _Real directly.
                if (IndexOfFirstHarmonic != -1)
                {
                    return _Real[IndexOfFirstHarmonic];
                }
                return 0.0;
            }
        }
        public override double FundamentalImage
        {
            get
            {
                // Same guard as FundamentalReal, applied to the imaginary part.
                if (IndexOfFirstHarmonic != -1)
                {
                    return _Image[IndexOfFirstHarmonic];
                }
                return 0.0;
            }
        }
        /// <summary>
        /// Clears the delta-specific state first and the base state last. After Reset the object
        /// must go through InitializeData before use, because the line references and index maps
        /// are null.
        /// </summary>
        public override void Reset()
        {
            // Nulls both line references and every result dictionary.
            InitializeHarmonicMember();
            // Nulls the index maps and the duration vector, and zeroes the cycle counter and chunk
            // duration.
            InitializeSignalss();
            // The base state is cleared last, after the delta's own members.
            base.Reset();
        }
        /// <summary>
        /// Re-initialises a pooled instance with the same steps as the constructor. Base data must
        /// be set first so that _HarmonicList is the new union before the merge walk reads it.
        /// </summary>
        public void InitializeData(SignalDataWye PlusLine, SignalDataWye MinusLine)
        {
            // This base overload receives no topology, unlike the constructor's base call. It must
            // run first so that _HarmonicList holds the new union before the walk below.
            InitializeData(UnionList(PlusLine.HarmonicList, MinusLine.HarmonicList), PlusLine.FrequencyNominal, PlusLine.SignalStartTime, PlusLine.SignalEndTime);
            // New line references replace those that Reset nulled. Every later step reads them.
            _PlusLine = PlusLine;
            _MinusLine = MinusLine;
            // The intersection sizes all seven maps, exactly as in the constructor.
            int[] ih = IntersectList(PlusLine.HarmonicList, MinusLine.HarmonicList);
            _PlusIntersectHarmonicList = new int[ih.Length];
            _MinusIntersectHarmonicList = new int[ih.Length];
            _PlusActiveHarmonicList = new int[PlusLine.HarmonicList.Length - ih.Length];
            _MinusActiveHarmonicList = new int[MinusLine.HarmonicList.Length - ih.Length];
            _IntersectHarmonicListPlace = new int[ih.Length];
            _PlusActiveHarmonicListPlace = new int[PlusLine.HarmonicList.Length - ih.Length];
            _MinusActiveHarmonicListPlace = new int[MinusLine.HarmonicList.Length - ih.Length];
            // Fresh cursors: PIp, Pap and Map write, while Pp and Mp read each line's list.
            int PIp = 0;
            int Pap = 0;
            int Map = 0;
            int Pp = 0;
            int Mp = 0;

            // Same merge walk as the constructor, and under the same requirement that both lists
            // are ascending with no repeats.
            for (int i = 0; i < _HarmonicList.Length; i++)
            {
                if (Pp < _PlusLine.HarmonicList.Length && _HarmonicList[i] == _PlusLine.HarmonicList[Pp]
                    && Mp < _MinusLine.HarmonicList.Length && _HarmonicList[i] == _MinusLine.HarmonicList[Mp])
                {
                    // Shared order: both lines' positions are recorded and both read cursors
                    // advance.
                    _PlusIntersectHarmonicList[PIp] = Pp;
                    _MinusIntersectHarmonicList[PIp] = Mp;
                    _IntersectHarmonicListPlace[PIp] = i;
                    PIp++;
                    Pp++;
                    Mp++;
                }
                else if (Mp < _MinusLine.HarmonicList.Length && _HarmonicList[i] == _MinusLine.HarmonicList[Mp])
                {
                    // Minus-only order: only the minus cursor advances.
                    _MinusActiveHarmonicList[Map] = Mp;
                    _MinusActiveHarmonicListPlace[Map] = i;
                    Map++;
                    Mp++;
                }
                else
                {
                    // Plus-only order: only the plus cursor advances.
                    _PlusActiveHarmonicList[Pap] = Pp;
                    _PlusActiveHarmonicListPlace[Pap] = i;
                    Pap++;
                    Pp++;
                }
            }

            // The stored nominal returns to unity, because the phasors already carry each line's
            // own nominal.
            _NominalDouble = 1.0;
            _NominalFloat = 1.0f;
            // The pooled instance restarts at cycle 0.
            _CurrentCycle = 0;
            // The maps now exist, so the cycle 0 phasors can be written.
            UpdateRealAndImageVectors();
            // New, empty dictionaries replace the nulls left by Reset. CalculateHarmonics relies
            // on them being non-null when it calls Clear.
            _HarmonicsRMSVecotr = new Dictionary<int, double[]>();
            _HarmonicsRMSSumTimeDuration = new Dictionary<int, double>();
            _HarmonicsRMSMinValue = new Dictionary<int, double>();
            _HarmonicsRMSMaxValue = new Dictionary<int, double>();
            _HarmonicsRMSPerVecotr = new Dictionary<int, double[]>();
            _HarmonicsRMSPerSumTimeDuration = new Dictionary<int, double>();
            _HarmonicsRMSPerMaxValue = new Dictionary<int, double>();
            _HarmonicsRMSPerMinValue = new Dictionary<int, double>();
        }

        /// <summary>
        /// Returns the distinct orders of both lists in ascending order. The merge walk depends on
        /// this order.
        /// </summary>
        private static int[] UnionList(int[] List1, int[] List2)
        {
            // A HashSet drops repeats. Example: {0,1,3} and {1,3,5} yield four distinct orders.
            HashSet<int> hs = new HashSet<int>();
            hs.UnionWith(List1);
            hs.UnionWith(List2);

            // HashSet enumeration order is not sorted, so the list is sorted before returning. The
            // union above gives {0,1,3,5}.
            List<int> l = hs.ToList();
            l.Sort();
            return l.ToArray();
        }
        /// <summary>
        /// Intersect yields distinct values. The sort makes the result ascending like the union.
        /// </summary>
        private int[] IntersectList(int[] List1, int[] List2)
        {
            // Example: {0,1,3} and {1,3,5} intersect to {1,3}. Only the length of the result is
            // used by the constructor and InitializeData.
            List<int> l1 = new List<int>(List1);
            List<int> l2 = new List<int>(List2);
            // LINQ Intersect returns each common value once, even if an input repeats it.
            List<int> l3 = l1.Intersect(l2).ToList();
            l3.Sort();
            return l3.ToArray();
        }
        private void InitializeHarmonicMember()
        {
            // Clears the line references and all eight result dictionaries. InitializeData must
            // recreate these before use.
            _PlusLine = null;
            _MinusLine = null;
            _HarmonicsRMSVecotr = null;
            _HarmonicsRMSSumTimeDuration = null;
            _HarmonicsRMSMaxValue = null;
            _HarmonicsRMSMinValue = null;
            _HarmonicsRMSPerVecotr = null;
            _HarmonicsRMSPerSumTimeDuration = null;
            _HarmonicsRMSPerMaxValue = null;
            _HarmonicsRMSPerMinValue = null;
        }
        private void InitializeSignalss()
        {
            // Clears the cycle counter, the seven index maps, the chunk duration and the duration
            // vector.
            _CurrentCycle = 0;
            _PlusIntersectHarmonicList = null;   //משותפות +
            _MinusIntersectHarmonicList = null;  //משותפות -
            _PlusActiveHarmonicList = null;   //מיוחדות +
            _MinusActiveHarmonicList = null;    //מיוחדות -
            _IntersectHarmonicListPlace = null;
            _PlusActiveHarmonicListPlace = null;
            _MinusActiveHarmonicListPlace = null;
            _ChunkDuration = 0.0;
            _DurationVector = null;
        }

        /// <summary>
        /// Computes, for every harmonic order, a per-cycle RMS and a percentage of the fundamental,
        /// plus their min, max and time-weighted sums. Nothing is done unless some RMS or
        /// percentage output is requested. Per-cycle arrays are allocated only when IsBinaryState
        /// is true; otherwise they stay null and only the aggregates are stored.
        /// </summary>
        public override void CalculateHarmonics(bool IsBinaryState)
        {
            // The single-order and all-orders RMS outputs share the same computation.
            bool doRMS = _DoHarmonicRMS || _DoHarmonicRMSAll;
            // The two percentage outputs likewise share one computation.
            bool doPercentage = _DoHarmonicPrecentageRMS || _DoHarmonicPrecentageRMSAll;
            // Nothing is cleared in this case, so the dictionaries keep whatever the previous call
            // stored.
            if (!doRMS && !doPercentage)
                return;

            // The RMS and percentage dictionaries are cleared here.
            InitializeHarmonicsValues();

            // Only the plus line's frequency data is used for cycle durations.
            SignalDataFrequency f = _PlusLine.FrequencyData;
            // The frequency data is rewound so that _DurationVector[k] is the duration of cycle k,
            // counted from the first cycle of the chunk.
            f.ResetValues();
            // NumberOfCycles must be at least 1, since index 0 is written before the loop.
            _DurationVector = new double[NumberOfCycles];
            _ChunkDuration = 0.0;
            // Example: durations 0.02, 0.02, 0.0201 give _DurationVector {0.02,0.02,0.0201} and
            // _ChunkDuration 0.0601.
            _DurationVector[0] = f.CurrentCycleDuration;
            _ChunkDuration += f.CurrentCycleDuration;
            // Each step moves the plus line's frequency data forward, leaving it on the chunk's
            // last cycle when the loop ends.
            for (int k = 1; k < NumberOfCycles; k++)
            {
                f.NextCycle();
                _DurationVector[k] = f.CurrentCycleDuration;
                _ChunkDuration += f.CurrentCycleDuration;
            }

            // RMS and percentage together, where at least one line has a fundamental. The
            // fundamental run list is built first, because every harmonic percentage divides by
            // it.
            if (doRMS)
            {
                // This nested path handles both outputs. The no-fundamental case is handled by a
                // separate block further down.
                if (doPercentage)
                {

                    // At least one line must carry order 1 here, so fundamental segments exist to
                    // divide by.
                    if ((_PlusLine.IndexOfFirstHarmonic != -1) || (_MinusLine.IndexOfFirstHarmonic != -1))
                    {

                        // DC is common to both lines. The two run-length streams are combined in
                        // the same merge walk used for the fundamental below.
                        if ((_PlusLine.IndexOfDC != -1) && (_MinusLine.IndexOfDC != -1))
                        {
                            // The DC entries of both lines are reached through the common-pair
                            // arrays, because DC is shared in this branch.
                            int Pii = _PlusIntersectHarmonicList[_PlusLine.IndexOfDC];
                            int Mii = _MinusIntersectHarmonicList[_MinusLine.IndexOfDC];
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                            int Ci = 0;
                            // Harmonic.Data is a run-length stream of triples [cycle count, real,
                            // imag]. Each triple holds for that many consecutive cycles. Cp and Cm
                            // are the cycles left in the current triple of each line.
                            int Cp = Ph.Data[0];
                            int Cm = Mh.Data[0];
                            int Pp = 0, Mp = 0;
                            double[] rmsVector = null;
                            if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            // Ci counts the cycles already covered. Each pass emits one segment
                            // whose length is the shorter remaining run.
                            while (Ci < NumberOfCycles)
                            {
                                double currDuration = 0.0;
                                // Stored run values are converted to doubles before each line's
                                // nominal is applied. Values index 1 and 2 of the current triple.
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                                // The difference is formed after nominal scaling, matching
                                // UpdateRealAndImageVectors.
                                double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                                double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                                // For current, the difference is divided by 3 before squaring, as
                                // in the per-cycle phasors.
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Cr /= 3.0;
                                    Ci1 /= 3.0;
                                }
                                Cr *= Cr;
                                Ci1 *= Ci1;
                                // DC is taken as √((re²+im²)/2), while harmonics below use
                                // √(re²+im²). The same √2 factor is applied to order 0 in the
                                // RMS-only branch.
                                double CV = Math.Sqrt((Cr + Ci1) / 2.0);
                                // A combined value is constant only while neither line changes.
                                // The segment therefore ends at the shorter remaining run.
                                // Example: plus runs 3,2 and minus runs 1,4 give segments of 1, 2
                                // and 2 cycles.
                                int mc = Math.Min(Cp, Cm);
                                // Writes CV into each cycle of the segment and sums those cycles'
                                // durations.
                                for (int i = 0; i < mc; i++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    // Accumulates the real time the segment lasts, so the sum
                                    // below is weighted by duration and not by cycle count.
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                // Min and max are seeded with the opposite extremes. If no segment
                                // is processed they keep double.MinValue and double.MaxValue.
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                // Stores Σ(value² × seconds). Dividing by the chunk duration and
                                // taking the root gives the time-averaged RMS.
                                durationTimesRMSSquare += CV * CV * currDuration;
                                // All three counters move by the same segment length, keeping Ci
                                // equal to cycles consumed from each stream.
                                Ci += mc;
                                Cp -= mc;
                                Cm -= mc;
                                // Loads the next triple only when a run is used up. Past the end
                                // of the stream the count stays 0, which the loop condition relies
                                // on to stop at NumberOfCycles.
                                if (Cp == 0)
                                {
                                    Pp += 3;
                                    if (Ph.Data.Length > Pp)
                                        Cp = Ph.Data[Pp];
                                }
                                if (Cm == 0)
                                {
                                    Mp += 3;
                                    if (Mh.Data.Length > Mp)
                                        Cm = Mh.Data[Mp];
                                }
                            }
                            // Key 0 is written here. A second DC Add in the same call would throw
                            // on the duplicate key.
                            _HarmonicsRMSVecotr.Add(0, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(0, rmsMin);
                            _HarmonicsRMSMaxValue.Add(0, rmsMax);
                        }
                        else if ((_PlusLine.IndexOfDC != -1) && (_MinusLine.IndexOfDC == -1))
                        {
                            // Plus-only DC: the plus line's own DC stream is walked alone, because
                            // the minus line contributes zero.
                            int Pip = _PlusActiveHarmonicListPlace[_PlusLine.IndexOfDC];
                            int Pii = _PlusActiveHarmonicList[_PlusLine.IndexOfDC];
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                            double[] rmsVector = null;
                            // A one-sided signal follows its own run stream directly, so the array
                            // is sized by that harmonic's cycle count.
                            if (IsBinaryState) rmsVector = new double[Ph.Cycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            // One pass per triple. The segment length is the triple's own count,
                            // since no other stream needs merging.
                            for (int pl = Ph.Data.Length, i = 0; i < pl; i += 3)
                            {
                                double currDuration = 0.0;
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 2]);
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Pr /= 3.0;
                                    Pi /= 3.0;
                                }
                                Pr *= Pr;
                                Pi *= Pi;
                                // Division by 3 and squaring come before the nominal is applied,
                                // which equals scaling first. Example: re 1, im 0, nominal 230 for
                                // voltage gives √(1/2) × 230 ≈ 162.6.
                                double CV = Math.Sqrt((Pr + Pi) / 2.0) * _PlusLine.NominalDouble;
                                // The run count of this triple is the number of cycles that share
                                // CV.
                                int n = Ph.Data[i];
                                for (int k = 0; k < n; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                durationTimesRMSSquare += CV * CV * currDuration;
                            }
                            // Stored under key 0, like the two-line DC case.
                            _HarmonicsRMSVecotr.Add(0, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(0, rmsMin);
                            _HarmonicsRMSMaxValue.Add(0, rmsMax);
                        }
                        else if ((_PlusLine.IndexOfDC == -1) && (_MinusLine.IndexOfDC != -1))
                        {
                            // Minus-only DC: the minus line's DC stream is walked alone.
                            int Mip = _MinusActiveHarmonicListPlace[_MinusLine.IndexOfDC];
                            int Mii = _MinusActiveHarmonicList[_MinusLine.IndexOfDC];
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                            double[] rmsVector = null;
                            if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            for (int pl = Mh.Data.Length, i = 0; i < pl; i += 3)
                            {
                                double currDuration = 0.0;
                                // The minus stream is read the same way as the plus stream. The
                                // sign is applied only after the magnitude.
                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 2]);
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Mr /= 3.0;
                                    Mi /= 3.0;
                                }
                                Mr *= Mr;
                                Mi *= Mi;
                                // The value is negated to carry the minus sign of the minus-only
                                // term.
                                double CV = -(Math.Sqrt((Mr + Mi) / 2.0) * _MinusLine.NominalDouble);
                                int n = Mh.Data[i];
                                for (int k = 0; k < n; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                // Because CV is negative here, the minimum is the largest
                                // magnitude and the maximum the smallest. The squared sum is
                                // unaffected by the sign.
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                durationTimesRMSSquare += CV * CV * currDuration;
                            }
                            // Also stored under key 0. Only one of the three DC branches can run.
                            _HarmonicsRMSVecotr.Add(0, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(0, rmsMin);
                            _HarmonicsRMSMaxValue.Add(0, rmsMax);
                        }
                        // fundamentalRMS holds the fundamental magnitude for each segment, and the sample
                        // list holds how many cycles that segment lasts. The harmonic loops walk
                        // this run list in step with their own, so each percentage divides by the
                        // fundamental valid for the same cycles.
                        List<double> fundamentalRMS = new List<double>();
                        List<int> _NumberOfHRMSSignalSamples = new List<int>();
                        // Both lines carry the fundamental: the difference is split at every run
                        // boundary of either line.
                        if ((_PlusLine.IndexOfFirstHarmonic != -1) && (_MinusLine.IndexOfFirstHarmonic != -1))
                        {
                            // Each line's fundamental stream is chosen by that line's own
                            // IndexOfFirstHarmonic.
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[_PlusLine.IndexOfFirstHarmonic];
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[_MinusLine.IndexOfFirstHarmonic];
                            int Ci = 0;
                            int Cp = Ph.Data[0];
                            int Cm = Mh.Data[0];
                            int Pp = 0, Mp = 0;
                            double[] rmsVector = null;
                            if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            while (Ci < NumberOfCycles)
                            {
                                double currDuration = 0.0;
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                                double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                                double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Cr /= 3.0;
                                    Ci1 /= 3.0;
                                }
                                Cr *= Cr;
                                Ci1 *= Ci1;
                                // Magnitude without the /2 used for DC.
                                double CV = Math.Sqrt(Cr + Ci1);
                                // Value and length are appended together, so fundamentalRMS[k]
                                // holds for _NumberOfHRMSSignalSamples[k] cycles.
                                fundamentalRMS.Add(CV);
                                int mc = Math.Min(Cp, Cm);
                                // Example: plus runs 3,2 and minus runs 1,4 store lengths 1, 2, 2
                                // and three fundamental values.
                                _NumberOfHRMSSignalSamples.Add(mc);
                                for (int i = 0; i < mc; i++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                durationTimesRMSSquare += CV * CV * currDuration;
                                Ci += mc;
                                Cp -= mc;
                                Cm -= mc;
                                if (Cp == 0)
                                {
                                    Pp += 3;
                                    if (Ph.Data.Length > Pp)
                                        Cp = Ph.Data[Pp];
                                }
                                if (Cm == 0)
                                {
                                    Mp += 3;
                                    if (Mh.Data.Length > Mp)
                                        Cm = Mh.Data[Mp];
                                }
                            }
                            // Key 1 holds the fundamental RMS. The harmonic loops below read only
                            // the local lists, not this dictionary.
                            _HarmonicsRMSVecotr.Add(1, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(1, rmsMin);
                            _HarmonicsRMSMaxValue.Add(1, rmsMax);
                        }
                        else if ((_PlusLine.IndexOfFirstHarmonic != -1) && (_MinusLine.IndexOfFirstHarmonic == -1))
                        {
                            // Only the plus line has a fundamental. Its own run list becomes the
                            // segment list for every percentage.
                            int Pii = _PlusLine.IndexOfFirstHarmonic;
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                            double[] rmsVector = null;
                            if (IsBinaryState) rmsVector = new double[Ph.Cycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            for (int i = 0; i < Ph.Data.Length; i += 3)
                            {
                                double currDuration = 0.0;
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 2]);
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Pr /= 3.0;
                                    Pi /= 3.0;
                                }
                                Pr *= Pr;
                                Pi *= Pi;
                                // Example: re 1, im 0, nominal 230 for voltage gives 230. No /2 is
                                // applied, unlike DC.
                                double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                                // Each triple's count becomes one segment length, in step with the
                                // value added next.
                                _NumberOfHRMSSignalSamples.Add((int)Ph.Data[i]);
                                fundamentalRMS.Add(CV);
                                int n = Ph.Data[i];
                                for (int k = 0; k < n; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                durationTimesRMSSquare += CV * CV * currDuration;
                            }
                            // Key 1 is used even though only the plus line supplied the
                            // fundamental.
                            _HarmonicsRMSVecotr.Add(1, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(1, rmsMin);
                            _HarmonicsRMSMaxValue.Add(1, rmsMax);
                        }
                        else if ((_PlusLine.IndexOfFirstHarmonic == -1) && (_MinusLine.IndexOfFirstHarmonic != -1))
                        {
                            // Only the minus line has a fundamental. Its runs define the segments.
                            int Mii = _MinusLine.IndexOfFirstHarmonic;
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                            double[] rmsVector = null;
                            if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                            int cycleIndex = 0;
                            double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                            for (int i = 0; i < Mh.Data.Length; i += 3)
                            {
                                double currDuration = 0.0;
                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 2]);
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Mr /= 3.0;
                                    Mi /= 3.0;
                                }
                                Mr *= Mr;
                                Mi *= Mi;
                                // This magnitude is not negated, unlike the minus-only DC path. It
                                // serves as a positive divisor for the percentages.
                                double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                                // Segment lengths come from the minus line's triples, paired with
                                // the values in fundamentalRMS.
                                _NumberOfHRMSSignalSamples.Add((int)Mh.Data[i]);
                                fundamentalRMS.Add(CV);
                                int n = Mh.Data[i];
                                for (int k = 0; k < n; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        rmsVector[cycleIndex] = CV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (CV < rmsMin) rmsMin = CV;
                                if (CV > rmsMax) rmsMax = CV;
                                durationTimesRMSSquare += CV * CV * currDuration;
                            }
                            // Stored under key 1, as in the other fundamental branches.
                            _HarmonicsRMSVecotr.Add(1, rmsVector);
                            _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                            _HarmonicsRMSMinValue.Add(1, rmsMin);
                            _HarmonicsRMSMaxValue.Add(1, rmsMax);
                        }



                        // Common harmonics other than DC and the fundamental. A three-way merge of
                        // the plus runs, the minus runs and the fundamental runs (Rp) keeps every
                        // segment constant in all three.
                        for (int i = 0; i < _PlusIntersectHarmonicList.Length; i++)
                        {
                            // pi and mi are positions in each line's own list for the same shared
                            // order.
                            int pi = _PlusIntersectHarmonicList[i];
                            int mi = _MinusIntersectHarmonicList[i];
                            // DC and the fundamental were written above. Skipping them avoids a
                            // duplicate-key Add.
                            if ((_PlusLine.HarmonicList[pi] != 0) && (_PlusLine.HarmonicList[pi] != 1))
                            {
                                Harmonic Ph = _PlusLine.ActiveHarmonicHelper[pi];
                                Harmonic Mh = _MinusLine.ActiveHarmonicHelper[mi];
                                int Ci = 0;
                                int Pp = 0, Mp = 0, p = 0;
                                // Each stream starts at its first triple. The count sits at offset
                                // 0 and the values at 1 and 2.
                                int Cp = Ph.Data[Pp];
                                int Cm = Mh.Data[Mp];
                                // Rp is the cycles left in the current fundamental segment, and p
                                // indexes fundamentalRMS.
                                int Rp = _NumberOfHRMSSignalSamples[p];
                                // z is the absolute cycle index into the per-cycle arrays and
                                // _DurationVector.
                                int z = 0;
                                double[] rmsVector = null; double[] percentVector = null;
                                if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                                double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                                if (IsBinaryState) percentVector = new double[NumberOfCycles];
                                double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;
                                while (Ci < NumberOfCycles)
                                {
                                    double currDuration = 0.0;
                                    double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                    double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                                    double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                    double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                                    double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                                    double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                                    if (VoltageCurrent == VoltageCurrent.Current)
                                    {
                                        Cr /= 3.0;
                                        Ci1 /= 3.0;
                                    }
                                    Cr *= Cr;
                                    Ci1 *= Ci1;
                                    // Same combined magnitude as the fundamental, so the ratio
                                    // compares like with like.
                                    double CV = Math.Sqrt(Cr + Ci1);
                                    double PV = double.NaN;
                                    // If the fundamental is zero for this segment, the percentage
                                    // stays NaN instead of dividing by zero. Example: harmonic
                                    // 11.5 over fundamental 230 gives 5.
                                    if (fundamentalRMS[p] != 0)
                                    {
                                        PV = CV / fundamentalRMS[p] * 100.0;
                                    }
                                    // Example: Cp 4, Cm 6, Rp 2 gives a 2-cycle segment. Rp then
                                    // reaches 0 and the next fundamental segment is loaded.
                                    int mc = Math.Min(Cp, Cm);
                                    mc = Math.Min(mc, Rp);
                                    for (int k = 0; k < mc; k++)
                                    {
                                        if (IsBinaryState)
                                        {
                                            rmsVector[z] = CV;
                                            percentVector[z] = PV;
                                        }
                                        currDuration += _DurationVector[z];
                                        z++;
                                    }

                                    if (CV < rmsMin) rmsMin = CV;
                                    if (CV > rmsMax) rmsMax = CV;
                                    durationTimesRMSSquare += CV * CV * currDuration;
                                    // NaN compares false with everything, so NaN segments never
                                    // change min or max.
                                    if (PV < percentMin) percentMin = PV;
                                    if (PV > percentMax) percentMax = PV;
                                    // The percentage sum is linear, Σ(percent × seconds), unlike
                                    // the squared RMS sum.
                                    durationTimesPercent += PV * currDuration;
                                    Ci += mc;
                                    Cp -= mc;
                                    Cm -= mc;
                                    // The fundamental segment count moves with the other two, so
                                    // the divisor changes exactly at its boundary.
                                    Rp -= mc;
                                    if (Cp == 0)
                                    {
                                        Pp += 3;
                                        if (Ph.Data.Length > Pp)
                                            Cp = Ph.Data[Pp];
                                    }
                                    if (Cm == 0)
                                    {
                                        Mp += 3;
                                        if (Mh.Data.Length > Mp)
                                            Cm = Mh.Data[Mp];
                                    }
                                    // The next fundamental value and length are loaded together.
                                    // Past the end, Rp stays 0.
                                    if (Rp == 0)
                                    {
                                        p++;
                                        if (_NumberOfHRMSSignalSamples.Count > p)
                                            Rp = _NumberOfHRMSSignalSamples[p];
                                    }
                                }
                                // The key is the order number read from the plus list. It equals
                                // the minus line's order for a common pair.
                                _HarmonicsRMSVecotr.Add(_PlusLine.HarmonicList[pi], rmsVector);
                                _HarmonicsRMSSumTimeDuration.Add(_PlusLine.HarmonicList[pi], durationTimesRMSSquare);
                                _HarmonicsRMSMinValue.Add(_PlusLine.HarmonicList[pi], rmsMin);
                                _HarmonicsRMSMaxValue.Add(_PlusLine.HarmonicList[pi], rmsMax);
                                _HarmonicsRMSPerVecotr.Add(_PlusLine.HarmonicList[pi], percentVector);
                                _HarmonicsRMSPerSumTimeDuration.Add(_PlusLine.HarmonicList[pi], durationTimesPercent);
                                _HarmonicsRMSPerMinValue.Add(_PlusLine.HarmonicList[pi], percentMin);
                                _HarmonicsRMSPerMaxValue.Add(_PlusLine.HarmonicList[pi], percentMax);
                            }
                        }

                        // Plus-only harmonics. Only two streams are merged here: the line's own
                        // runs and the fundamental runs.
                        for (int i = 0; i < _PlusActiveHarmonicList.Length; i++)
                        {
                            // pi is the bin in the merged list and p the plus line's own index.
                            // The order is read through pi.
                            int pi = _PlusActiveHarmonicListPlace[i];
                            int p = _PlusActiveHarmonicList[i];
                            // The order is tested through the merged list, whose value at pi
                            // equals the plus line's order at p.
                            if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                            {
                                Harmonic Ph = _PlusLine.ActiveHarmonicHelper[p];
                                int Ci = 0;
                                int Pp = 0, Ri = 0, z = 0;
                                int Cp = Ph.Data[Pp];
                                int Rp = _NumberOfHRMSSignalSamples[Ri];
                                double[] rmsVector = null; double[] percentVector = null;
                                // Sized by this harmonic's own cycle count, while writes use z,
                                // the cycle index.
                                if (IsBinaryState) rmsVector = new double[Ph.Cycles];
                                double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                                if (IsBinaryState) percentVector = new double[Ph.Cycles];
                                double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;

                                while (Ci < NumberOfCycles)
                                {
                                    double currDuration = 0.0;
                                    double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                    double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);

                                    if (VoltageCurrent == VoltageCurrent.Current)
                                    {
                                        Pr /= 3.0;
                                        Pi /= 3.0;
                                    }
                                    Pr *= Pr;
                                    Pi *= Pi;
                                    // The nominal is applied after the root, as in the one-sided
                                    // fundamental, so the ratio compares like-scaled magnitudes.
                                    double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                                    double PV = double.NaN;
                                    // A zero fundamental in this segment leaves PV as NaN.
                                    if (fundamentalRMS[Ri] != 0)
                                    {
                                        PV = CV / fundamentalRMS[Ri] * 100.0;
                                    }
                                    // Only two streams bound the segment: this line's runs and the
                                    // fundamental segments.
                                    int mc = Math.Min(Cp, Rp);
                                    for (int k = 0; k < mc; k++)
                                    {
                                        if (IsBinaryState)
                                        {
                                            rmsVector[z] = CV;
                                            percentVector[z] = PV;
                                        }
                                        currDuration += _DurationVector[z];
                                        z++;
                                    }
                                    if (CV < rmsMin) rmsMin = CV;
                                    if (CV > rmsMax) rmsMax = CV;
                                    durationTimesRMSSquare += CV * CV * currDuration;
                                    if (PV < percentMin) percentMin = PV;
                                    if (PV > percentMax) percentMax = PV;
                                    durationTimesPercent += PV * currDuration;
                                    Ci += mc;
                                    Cp -= mc;
                                    // The fundamental cursor moves in step, so fundamentalRMS[Ri]
                                    // always matches cycle z.
                                    Rp -= mc;
                                    if (Cp == 0)
                                    {
                                        Pp += 3;
                                        if (Ph.Data.Length > Pp)
                                            Cp = Ph.Data[Pp];
                                    }
                                    if (Rp == 0)
                                    {
                                        Ri++;
                                        if (_NumberOfHRMSSignalSamples.Count > Ri)
                                            Rp = _NumberOfHRMSSignalSamples[Ri];
                                    }
                                }
                                // Keyed by the merged order, which a plus-only order cannot share
                                // with a common or minus-only entry.
                                _HarmonicsRMSVecotr.Add(_HarmonicList[pi], rmsVector);
                                _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[pi], durationTimesRMSSquare);
                                _HarmonicsRMSMinValue.Add(_HarmonicList[pi], rmsMin);
                                _HarmonicsRMSMaxValue.Add(_HarmonicList[pi], rmsMax);
                                _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                                _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], durationTimesPercent);
                                _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], percentMin);
                                _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], percentMax);
                            }
                        }

                        // Minus-only harmonics, merged with the fundamental runs in the same way.
                        for (int i = 0; i < _MinusActiveHarmonicList.Length; i++)
                        {
                            // pi locates the order in the merged list and p in the minus line's
                            // list.
                            int pi = _MinusActiveHarmonicListPlace[i];
                            int p = _MinusActiveHarmonicList[i];
                            if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                            {
                                // The minus line's own stream, walked against the fundamental
                                // segments.
                                Harmonic Mh = _MinusLine.ActiveHarmonicHelper[p];

                                int Ci = 0;
                                int Mp = 0, Ri = 0, z = 0;
                                int Cm = Mh.Data[Mp];
                                int Rp = _NumberOfHRMSSignalSamples[Ri];
                                double[] rmsVector = null; double[] percentVector = null;
                                if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                                double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                                if (IsBinaryState) percentVector = new double[Mh.Cycles];
                                double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;
                                while (Ci < NumberOfCycles)
                                {
                                    double currDuration = 0.0;

                                    double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                    double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);

                                    if (VoltageCurrent == VoltageCurrent.Current)
                                    {
                                        Mr /= 3.0;
                                        Mi /= 3.0;
                                    }

                                    Mr *= Mr;
                                    Mi *= Mi;

                                    // Not negated. The sign does not affect a magnitude or its
                                    // ratio.
                                    double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                                    double PV = double.NaN;
                                    if (fundamentalRMS[Ri] != 0)
                                    {
                                        PV = CV / fundamentalRMS[Ri] * 100.0;
                                    }
                                    // The segment ends at the shorter of the minus run and the
                                    // fundamental segment.
                                    int mc = Math.Min(Cm, Rp);
                                    for (int k = 0; k < mc; k++)
                                    {
                                        if (IsBinaryState)
                                        {
                                            rmsVector[z] = CV;
                                            percentVector[z] = PV;
                                        }
                                        currDuration += _DurationVector[z];
                                        z++;
                                    }
                                    if (CV < rmsMin) rmsMin = CV;
                                    if (CV > rmsMax) rmsMax = CV;
                                    durationTimesRMSSquare += CV * CV * currDuration;
                                    if (PV < percentMin) percentMin = PV;
                                    if (PV > percentMax) percentMax = PV;
                                    durationTimesPercent += PV * currDuration;
                                    Ci += mc;
                                    Cm -= mc;
                                    Rp -= mc;
                                    if (Cm == 0)
                                    {
                                        Mp += 3;
                                        if (Mh.Data.Length > Mp)
                                            Cm = Mh.Data[Mp];
                                    }
                                    if (Rp == 0)
                                    {
                                        // Ri moves to the next fundamental segment. Past the last
                                        // one, Rp stays 0.
                                        Ri++;
                                        if (_NumberOfHRMSSignalSamples.Count > Ri)
                                            Rp = _NumberOfHRMSSignalSamples[Ri];
                                    }
                                }
                                // Stored under the merged order, in the RMS and percentage
                                // dictionaries alike.
                                _HarmonicsRMSVecotr.Add(_HarmonicList[pi], rmsVector);
                                _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[pi], durationTimesRMSSquare);
                                _HarmonicsRMSMinValue.Add(_HarmonicList[pi], rmsMin);
                                _HarmonicsRMSMaxValue.Add(_HarmonicList[pi], rmsMax);
                                _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                                _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], durationTimesPercent);
                                _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], percentMin);
                                _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], percentMax);
                            }
                        }


                    }
                }
            }
            // RMS and percentage were both requested but neither line has a fundamental. RMS is
            // still computed, and every percentage output is NaN.
            if ((doRMS == true) && (doPercentage == true) && (_PlusLine.IndexOfFirstHarmonic == -1) && (_MinusLine.IndexOfFirstHarmonic == -1))
            {
                // Same three-way DC choice as above, repeated because the earlier block is skipped
                // when no fundamental exists.
                if ((_PlusLine.IndexOfDC != -1) && (_MinusLine.IndexOfDC != -1))
                {
                    // Both lines carry DC here, so the two streams are merged at each run
                    // boundary.
                    int Pii = _PlusIntersectHarmonicList[_PlusLine.IndexOfDC];
                    int Mii = _MinusIntersectHarmonicList[_MinusLine.IndexOfDC];
                    Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                    Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                    int Ci = 0;
                    int Cp = Ph.Data[0];
                    int Cm = Mh.Data[0];
                    int Pp = 0, Mp = 0;
                    double[] rmsVector = null;
                    if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                    while (Ci < NumberOfCycles)
                    {
                        double currDuration = 0.0;
                        double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                        double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                        double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                        double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                        double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                        double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Cr /= 3.0;
                            Ci1 /= 3.0;
                        }
                        Cr *= Cr;
                        Ci1 *= Ci1;
                        // DC keeps the /2 inside the root, as in every other DC branch.
                        double CV = Math.Sqrt((Cr + Ci1) / 2.0);

                        int mc = Math.Min(Cp, Cm);
                        for (int i = 0; i < mc; i++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                        Ci += mc;
                        Cp -= mc;
                        Cm -= mc;
                        if (Cp == 0)
                        {
                            Pp += 3;
                            if (Ph.Data.Length > Pp)
                                Cp = Ph.Data[Pp];
                        }
                        if (Cm == 0)
                        {
                            Mp += 3;
                            if (Mh.Data.Length > Mp)
                                Cm = Mh.Data[Mp];
                        }
                    }
                    // Key 0 is added once, and no fundamental key is written in this block.
                    _HarmonicsRMSVecotr.Add(0, rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(0, rmsMin);
                    _HarmonicsRMSMaxValue.Add(0, rmsMax);
                }
                else if ((_PlusLine.IndexOfDC != -1) && (_MinusLine.IndexOfDC == -1))
                {
                    // Plus-only DC without a fundamental. The per-cycle array is sized by
                    // NumberOfCycles here.
                    int Pip = _PlusActiveHarmonicListPlace[_PlusLine.IndexOfDC];
                    int Pii = _PlusActiveHarmonicList[_PlusLine.IndexOfDC];
                    Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                    double[] rmsVector = null;
                    if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                    for (int pl = Ph.Data.Length, i = 0; i < pl; i += 3)
                    {
                        double currDuration = 0.0;
                        double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 1]);
                        double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 2]);
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Pr /= 3.0;
                            Pi /= 3.0;
                        }
                        Pr *= Pr;
                        Pi *= Pi;
                        // The same DC magnitude form as the fundamental-present branch.
                        double CV = Math.Sqrt((Pr + Pi) / 2.0) * _PlusLine.NominalDouble;
                        int n = Ph.Data[i];
                        for (int k = 0; k < n; k++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                    }
                    _HarmonicsRMSVecotr.Add(0, rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(0, rmsMin);
                    _HarmonicsRMSMaxValue.Add(0, rmsMax);
                }
                else if ((_PlusLine.IndexOfDC == -1) && (_MinusLine.IndexOfDC != -1))
                {
                    // Minus-only DC without a fundamental, walked over the minus line's own
                    // triples.
                    int Mip = _MinusActiveHarmonicListPlace[_MinusLine.IndexOfDC];
                    int Mii = _MinusActiveHarmonicList[_MinusLine.IndexOfDC];
                    Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                    double[] rmsVector = null;
                    if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                    for (int pl = Mh.Data.Length, i = 0; i < pl; i += 3)
                    {
                        double currDuration = 0.0;
                        double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 1]);
                        double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 2]);
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Mr /= 3.0;
                            Mi /= 3.0;
                        }
                        Mr *= Mr;
                        Mi *= Mi;
                        // Negated like the other minus-only DC value. Squaring in the sum removes
                        // the sign.
                        double CV = -(Math.Sqrt((Mr + Mi) / 2.0) * _MinusLine.NominalDouble);
                        int n = Mh.Data[i];
                        for (int k = 0; k < n; k++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                    }
                    _HarmonicsRMSVecotr.Add(0, rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(0, durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(0, rmsMin);
                    _HarmonicsRMSMaxValue.Add(0, rmsMax);
                }

                // Every common order except DC gets RMS values and NaN percentages.
                for (int i = 0; i < _PlusIntersectHarmonicList.Length; i++)
                {
                    int pi = _PlusIntersectHarmonicList[i];
                    int mi = _MinusIntersectHarmonicList[i];
                    // Without a fundamental only DC is skipped here. Order 1 cannot occur because
                    // neither line has it.
                    if (_PlusLine.HarmonicList[pi] != 0)
                    {
                        Harmonic Ph = _PlusLine.ActiveHarmonicHelper[pi];
                        Harmonic Mh = _MinusLine.ActiveHarmonicHelper[mi];
                        int Ci = 0;
                        int Pp = 0, Mp = 0;
                        int Cp = Ph.Data[Pp];
                        int Cm = Mh.Data[Mp];
                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[NumberOfCycles];
                        while (Ci < NumberOfCycles)
                        {
                            double currDuration = 0.0;
                            double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                            double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                            double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                            double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                            double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                            double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Cr /= 3.0;
                                Ci1 /= 3.0;
                            }
                            Cr *= Cr;
                            Ci1 *= Ci1;
                            // The RMS is still real, since only the percentage needs the missing
                            // fundamental.
                            double CV = Math.Sqrt(Cr + Ci1);
                            // No fundamental exists to divide by, so each per-cycle percentage is
                            // NaN.
                            double PV = double.NaN;
                            int mc = Math.Min(Cp, Cm);
                            for (int i1 = 0; i1 < mc; i1++)
                            {
                                if (IsBinaryState)
                                {
                                    // Indexed by the absolute cycle Ci + i1, which matches the
                                    // running index used elsewhere.
                                    rmsVector[Ci + i1] = CV;
                                    percentVector[Ci + i1] = PV;
                                }
                                currDuration += _DurationVector[Ci + i1];
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                            Ci += mc;
                            Cp -= mc;
                            Cm -= mc;
                            if (Cp == 0)
                            {
                                Pp += 3;
                                if (Ph.Data.Length > Pp)
                                    Cp = Ph.Data[Pp];
                            }
                            if (Cm == 0)
                            {
                                Mp += 3;
                                if (Mh.Data.Length > Mp)
                                    Cm = Mh.Data[Mp];
                            }
                        }
                        // The RMS results are stored as usual. The percentage arrays hold NaN for
                        // every cycle.
                        _HarmonicsRMSVecotr.Add(_PlusLine.HarmonicList[pi], rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(_PlusLine.HarmonicList[pi], durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(_PlusLine.HarmonicList[pi], rmsMin);
                        _HarmonicsRMSMaxValue.Add(_PlusLine.HarmonicList[pi], rmsMax);
                        _HarmonicsRMSPerVecotr.Add(_PlusLine.HarmonicList[pi], percentVector);
                        // The percentage aggregates are NaN because no fundamental exists.
                        _HarmonicsRMSPerSumTimeDuration.Add(_PlusLine.HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_PlusLine.HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_PlusLine.HarmonicList[pi], double.NaN);
                    }
                }

                // Plus-only orders other than DC, walked over their own triples.
                for (int i = 0; i < _PlusActiveHarmonicList.Length; i++)
                {
                    int pi = _PlusActiveHarmonicListPlace[i];
                    int ii = _PlusActiveHarmonicList[i];
                    if (_HarmonicList[pi] != 0)
                    {
                        Harmonic Ph = _PlusLine.ActiveHarmonicHelper[ii];
                        int cycleIndex = 0;
                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[Ph.Cycles];
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[Ph.Cycles];
                        for (int pl = Ph.Data.Length, i1 = 0; i1 < pl; i1 += 3)
                        {
                            double currDuration = 0.0;
                            double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[i1 + 1]);
                            double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[i1 + 2]);
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Pr /= 3.0;
                                Pi /= 3.0;
                            }
                            Pr *= Pr;
                            Pi *= Pi;
                            double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                            // No divisor exists, so every cycle's percentage is NaN.
                            double PV = double.NaN;
                            int n = Ph.Data[i1];
                            for (int k = 0; k < n; k++)
                            {
                                if (IsBinaryState)
                                {
                                    rmsVector[cycleIndex] = CV;
                                    percentVector[cycleIndex] = PV;
                                }
                                currDuration += _DurationVector[cycleIndex];
                                cycleIndex++;
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                        }
                        // RMS values are stored as computed, followed by NaN percentage
                        // aggregates.
                        _HarmonicsRMSVecotr.Add(_HarmonicList[pi], rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[pi], durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(_HarmonicList[pi], rmsMin);
                        _HarmonicsRMSMaxValue.Add(_HarmonicList[pi], rmsMax);
                        _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                        _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], double.NaN);
                    }
                }

                // Minus-only orders other than DC, handled the same way.
                for (int i = 0; i < _MinusActiveHarmonicList.Length; i++)
                {
                    int mi = _MinusActiveHarmonicListPlace[i];
                    int ii = _MinusActiveHarmonicList[i];
                    if (_HarmonicList[mi] != 0)
                    {
                        Harmonic Mh = _MinusLine.ActiveHarmonicHelper[ii];
                        int cycleIndex = 0;
                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[Mh.Cycles];
                        for (int pl = Mh.Data.Length, i1 = 0; i1 < pl; i1 += 3)
                        {
                            double currDuration = 0.0;
                            double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i1 + 1]);
                            double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i1 + 2]);
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Mr /= 3.0;
                                Mi /= 3.0;
                            }
                            Mr *= Mr;
                            Mi *= Mi;
                            // Not negated, as in the other non-DC minus-only magnitudes.
                            double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                            double PV = double.NaN;
                            int n = Mh.Data[i1];
                            for (int k = 0; k < n; k++)
                            {
                                if (IsBinaryState)
                                {
                                    rmsVector[cycleIndex] = CV;
                                    percentVector[cycleIndex] = PV;
                                }
                                currDuration += _DurationVector[cycleIndex];
                                cycleIndex++;
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                        }
                        // mi here is the merged position, so the key is the merged order.
                        _HarmonicsRMSVecotr.Add(_HarmonicList[mi], rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[mi], durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(_HarmonicList[mi], rmsMin);
                        _HarmonicsRMSMaxValue.Add(_HarmonicList[mi], rmsMax);
                        _HarmonicsRMSPerVecotr.Add(_HarmonicList[mi], percentVector);
                        _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[mi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_HarmonicList[mi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_HarmonicList[mi], double.NaN);
                    }
                }



            }
            else if ((doRMS == true) && (doPercentage == false))
            {
                //RMS TRUE PRECENTAGE FALSE

                for (int i = 0; i < _PlusIntersectHarmonicList.Length; i++)
                {
                    // Unlike the percentage paths, these loops include DC and the fundamental, so
                    // keys 0 and 1 are written here.
                    int pi = _PlusIntersectHarmonicList[i];
                    int mi = _MinusIntersectHarmonicList[i];
                    Harmonic Ph = _PlusLine.ActiveHarmonicHelper[pi];
                    Harmonic Mh = _MinusLine.ActiveHarmonicHelper[mi];
                    int Ci = 0;
                    int Pp = 0, Mp = 0;
                    int Cp = Ph.Data[Pp];
                    int Cm = Mh.Data[Mp];
                    double[] rmsVector = null;
                    if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                    while (Ci < NumberOfCycles)
                    {
                        double currDuration = 0.0;
                        double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                        double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                        double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                        double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                        double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                        double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Cr /= 3.0;
                            Ci1 /= 3.0;
                        }
                        Cr *= Cr;
                        Ci1 *= Ci1;
                        double CV = Math.Sqrt(Cr + Ci1);
                        // The RMS-only path includes DC and the fundamental in the same loops. DC
                        // is divided by √2, which matches the √((re²+im²)/2) form above.
                        if (_PlusLine.HarmonicList[pi] == 0)
                        {
                            CV /= Math.Sqrt(2);
                        }
                        // The segment ends at the shorter remaining run of the two lines.
                        int mc = Math.Min(Cp, Cm);
                        for (int i1 = 0; i1 < mc; i1++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                        Ci += mc;
                        Cp -= mc;
                        Cm -= mc;
                        if (Cp == 0)
                        {
                            Pp += 3;
                            if (Ph.Data.Length > Pp)
                                Cp = Ph.Data[Pp];
                        }
                        if (Cm == 0)
                        {
                            Mp += 3;
                            if (Mh.Data.Length > Mp)
                                Cm = Mh.Data[Mp];
                        }
                    }
                    // Keyed by the plus line's order for this common pair, including 0 and 1 when
                    // shared.
                    _HarmonicsRMSVecotr.Add(_PlusLine.HarmonicList[pi], rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(_PlusLine.HarmonicList[pi], durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(_PlusLine.HarmonicList[pi], rmsMin);
                    _HarmonicsRMSMaxValue.Add(_PlusLine.HarmonicList[pi], rmsMax);
                }

                // Plus-only orders, with DC and the fundamental included.
                for (int i = 0; i < _PlusActiveHarmonicList.Length; i++)
                {
                    int pi = _PlusActiveHarmonicListPlace[i];
                    int p = _PlusActiveHarmonicList[i];
                    Harmonic temp;
                    temp = _PlusLine.ActiveHarmonicHelper[p];
                    double[] rmsVector = null;
                    // Sized by this harmonic's own cycle count.
                    if (IsBinaryState) rmsVector = new double[temp.Cycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;

                    for (int pl = temp.Data.Length, i1 = 0; i1 < pl; i1 += 3)
                    {
                        double currDuration = 0.0;
                        double Pr = FENROBEXConverters.Convert511ToDouble(temp.Data[i1 + 1]);
                        double Pi = FENROBEXConverters.Convert511ToDouble(temp.Data[i1 + 2]);
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Pr /= 3.0;
                            Pi /= 3.0;
                        }
                        Pr *= Pr;
                        Pi *= Pi;
                        // The nominal is applied after the root, which equals scaling the phasor
                        // first.
                        double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                        // The merged order at pi decides whether this is DC and gets the √2
                        // divisor.
                        if (_HarmonicList[pi] == 0)
                        {
                            CV /= Math.Sqrt(2);
                        }

                        int n = temp.Data[i1];
                        for (int k = 0; k < n; k++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                    }
                    // Keyed by the merged order. No percentage dictionary is touched in this
                    // branch.
                    _HarmonicsRMSVecotr.Add(_HarmonicList[pi], rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[pi], durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(_HarmonicList[pi], rmsMin);
                    _HarmonicsRMSMaxValue.Add(_HarmonicList[pi], rmsMax);
                }

                // Minus-only orders, again with DC and the fundamental included.
                for (int i = 0; i < _MinusActiveHarmonicList.Length; i++)
                {
                    int mi = _MinusActiveHarmonicListPlace[i];
                    int m = _MinusActiveHarmonicList[i];
                    Harmonic Mh = _MinusLine.ActiveHarmonicHelper[m];

                    double[] rmsVector = null;
                    if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                    int cycleIndex = 0;
                    double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                    for (int pl = Mh.Data.Length, i1 = 0; i1 < pl; i1 += 3)
                    {
                        double currDuration = 0.0;
                        double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i1 + 1]);
                        double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i1 + 2]);
                        if (VoltageCurrent == VoltageCurrent.Current)
                        {
                            Mr /= 3.0;
                            Mi /= 3.0;
                        }
                        Mr *= Mr;
                        Mi *= Mi;
                        // Not negated, including for DC here, unlike the DC branches of the
                        // percentage paths.
                        double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                        // A minus-only DC gets the same √2 divisor.
                        if (_HarmonicList[mi] == 0)
                        {
                            CV /= Math.Sqrt(2);
                        }
                        int n = Mh.Data[i1];
                        for (int k = 0; k < n; k++)
                        {
                            if (IsBinaryState)
                            {
                                rmsVector[cycleIndex] = CV;
                            }
                            currDuration += _DurationVector[cycleIndex];
                            cycleIndex++;
                        }
                        if (CV < rmsMin) rmsMin = CV;
                        if (CV > rmsMax) rmsMax = CV;
                        durationTimesRMSSquare += CV * CV * currDuration;
                    }
                    // Stored under the merged order, RMS dictionaries only.
                    _HarmonicsRMSVecotr.Add(_HarmonicList[mi], rmsVector);
                    _HarmonicsRMSSumTimeDuration.Add(_HarmonicList[mi], durationTimesRMSSquare);
                    _HarmonicsRMSMinValue.Add(_HarmonicList[mi], rmsMin);
                    _HarmonicsRMSMaxValue.Add(_HarmonicList[mi], rmsMax);
                }
            }
            // Percentage only. The fundamental runs are still computed to serve as the divisor,
            // and they are also stored under key 1 in the RMS dictionaries.
            if ((doRMS == false) && (doPercentage == true))
            {
                // Without a fundamental on either line, this block is skipped and the NaN block
                // below handles every order.
                if ((_PlusLine.IndexOfFirstHarmonic != -1) || (_MinusLine.IndexOfFirstHarmonic != -1))
                {
                    // Local lists rebuilt for this path. They play the role of fundamentalRMS and
                    // the segment-length list in the combined path.
                    List<double> fundamentalRMS = new List<double>();
                    List<int> NumberOfHRMSSignalSamples = new List<int>();

                    // Both lines carry the fundamental: segments end at the boundaries of either
                    // line's runs.
                    if ((_PlusLine.IndexOfFirstHarmonic != -1) && (_MinusLine.IndexOfFirstHarmonic != -1))
                    {
                        Harmonic Ph = _PlusLine.ActiveHarmonicHelper[_PlusLine.IndexOfFirstHarmonic];
                        Harmonic Mh = _MinusLine.ActiveHarmonicHelper[_MinusLine.IndexOfFirstHarmonic];
                        int Ci = 0;
                        int Cp = Ph.Data[0];
                        int Cm = Mh.Data[0];
                        int Pp = 0, Mp = 0;

                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[NumberOfCycles];
                        int cycleIndex = 0;
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        while (Ci < NumberOfCycles)
                        {
                            double currDuration = 0.0;
                            double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                            double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                            double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                            double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                            double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                            double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Cr /= 3.0;
                                Ci1 /= 3.0;
                            }
                            Cr *= Cr;
                            Ci1 *= Ci1;
                            double CV = Math.Sqrt(Cr + Ci1);
                            // The value and length of each segment are appended together, as in
                            // the combined path.
                            fundamentalRMS.Add(CV);
                            int mc = Math.Min(Cp, Cm);
                            NumberOfHRMSSignalSamples.Add(mc);
                            for (int i = 0; i < mc; i++)
                            {
                                if (IsBinaryState)
                                {
                                    rmsVector[cycleIndex] = CV;
                                }
                                currDuration += _DurationVector[cycleIndex];
                                cycleIndex++;
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                            Ci += mc;
                            Cp -= mc;
                            Cm -= mc;
                            if (Cp == 0)
                            {
                                Pp += 3;
                                if (Ph.Data.Length > Pp)
                                    Cp = Ph.Data[Pp];
                            }
                            if (Cm == 0)
                            {
                                Mp += 3;
                                if (Mh.Data.Length > Mp)
                                    Cm = Mh.Data[Mp];
                            }
                        }
                        // Although RMS was not requested, the fundamental is still stored under
                        // key 1 of the RMS dictionaries.
                        _HarmonicsRMSVecotr.Add(1, rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(1, rmsMin);
                        _HarmonicsRMSMaxValue.Add(1, rmsMax);
                    }
                    else if ((_PlusLine.IndexOfFirstHarmonic != -1) && (_MinusLine.IndexOfFirstHarmonic == -1))
                    {
                        // Only the plus line has the fundamental. Each of its triples becomes one
                        // segment.
                        int Pii = _PlusLine.IndexOfFirstHarmonic;
                        Harmonic Ph = _PlusLine.ActiveHarmonicHelper[Pii];
                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[Ph.Cycles];
                        int cycleIndex = 0;
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        for (int i = 0; i < Ph.Data.Length; i += 3)
                        {
                            double currDuration = 0.0;
                            double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 1]);
                            double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[i + 2]);
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Pr /= 3.0;
                                Pi /= 3.0;
                            }
                            Pr *= Pr;
                            Pi *= Pi;
                            double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                            NumberOfHRMSSignalSamples.Add((int)Ph.Data[i]);
                            fundamentalRMS.Add(CV);
                            int n = Ph.Data[i];
                            for (int k = 0; k < n; k++)
                            {
                                if (IsBinaryState)
                                {
                                    rmsVector[cycleIndex] = CV;
                                }
                                currDuration += _DurationVector[cycleIndex];
                                cycleIndex++;
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                        }
                        _HarmonicsRMSVecotr.Add(1, rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(1, rmsMin);
                        _HarmonicsRMSMaxValue.Add(1, rmsMax);
                    }
                    else if ((_PlusLine.IndexOfFirstHarmonic == -1) && (_MinusLine.IndexOfFirstHarmonic != -1))
                    {
                        // Only the minus line has the fundamental. Its triples define the
                        // segments.
                        int Mii = _MinusLine.IndexOfFirstHarmonic;
                        Harmonic Mh = _MinusLine.ActiveHarmonicHelper[Mii];
                        double[] rmsVector = null;
                        if (IsBinaryState) rmsVector = new double[Mh.Cycles];
                        int cycleIndex = 0;
                        double rmsMax = double.MinValue, rmsMin = double.MaxValue, durationTimesRMSSquare = 0.0;
                        for (int i = 0; i < Mh.Data.Length; i += 3)
                        {
                            double currDuration = 0.0;
                            double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 1]);
                            double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[i + 2]);
                            if (VoltageCurrent == VoltageCurrent.Current)
                            {
                                Mr /= 3.0;
                                Mi /= 3.0;
                            }
                            Mr *= Mr;
                            Mi *= Mi;
                            // Positive magnitude, used as the divisor below.
                            double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                            NumberOfHRMSSignalSamples.Add((int)Mh.Data[i]);
                            fundamentalRMS.Add(CV);
                            int n = Mh.Data[i];
                            for (int k = 0; k < n; k++)
                            {
                                if (IsBinaryState)
                                {
                                    rmsVector[cycleIndex] = CV;
                                }
                                currDuration += _DurationVector[cycleIndex];
                                cycleIndex++;
                            }
                            if (CV < rmsMin) rmsMin = CV;
                            if (CV > rmsMax) rmsMax = CV;
                            durationTimesRMSSquare += CV * CV * currDuration;
                        }
                        _HarmonicsRMSVecotr.Add(1, rmsVector);
                        _HarmonicsRMSSumTimeDuration.Add(1, durationTimesRMSSquare);
                        _HarmonicsRMSMinValue.Add(1, rmsMin);
                        _HarmonicsRMSMaxValue.Add(1, rmsMax);
                    }

                    // Common orders except DC and the fundamental. Only percentages are stored.
                    for (int i = 0; i < _PlusIntersectHarmonicList.Length; i++)
                    {
                        int pi = _PlusIntersectHarmonicList[i];
                        int mi = _MinusIntersectHarmonicList[i];
                        if ((_PlusLine.HarmonicList[pi] != 0) && (_PlusLine.HarmonicList[pi] != 1))
                        {
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[pi];
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[mi];
                            int Ci = 0;
                            int Pp = 0, Mp = 0, p = 0;
                            int Cp = Ph.Data[Pp];
                            int Cm = Mh.Data[Mp];
                            // Rp is the length of fundamental segment p, the first one at the
                            // start.
                            int Rp = NumberOfHRMSSignalSamples[p];
                            double[] percentVector = null;
                            if (IsBinaryState) percentVector = new double[NumberOfCycles];
                            int cycleIndex = 0;
                            double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;
                            // Three-way merge, as in the combined path, so each segment has one
                            // harmonic value and one fundamental value.
                            while (Ci < NumberOfCycles)
                            {
                                double currDuration = 0.0;
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);
                                double Cr = Pr * _PlusLine.NominalDouble - Mr * _MinusLine.NominalDouble;
                                double Ci1 = Pi * _PlusLine.NominalDouble - Mi * _MinusLine.NominalDouble;
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Cr /= 3.0;
                                    Ci1 /= 3.0;
                                }
                                Cr *= Cr;
                                Ci1 *= Ci1;
                                double CV = Math.Sqrt(Cr + Ci1);
                                double PV = double.NaN;
                                if (fundamentalRMS[p] != 0)
                                {
                                    // Example: a combined harmonic of 11.5 over a fundamental of
                                    // 230 gives 5 percent.
                                    PV = CV / fundamentalRMS[p] * 100.0;
                                }
                                // The segment ends at the nearest boundary of the plus runs, the
                                // minus runs or the fundamental segments.
                                int mc = Math.Min(Cp, Cm);
                                mc = Math.Min(mc, Rp);
                                for (int k = 0; k < mc; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        // Only the percentage is kept in this branch. Min, max and
                                        // sum follow PV, not CV.
                                        percentVector[cycleIndex] = PV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (PV < percentMin) percentMin = PV;
                                if (PV > percentMax) percentMax = PV;
                                durationTimesPercent += PV * currDuration;
                                Ci += mc;
                                Cp -= mc;
                                Cm -= mc;
                                Rp -= mc;
                                if (Cp == 0)
                                {
                                    Pp += 3;
                                    if (Ph.Data.Length > Pp)
                                        Cp = Ph.Data[Pp];
                                }
                                if (Cm == 0)
                                {
                                    Mp += 3;
                                    if (Mh.Data.Length > Mp)
                                        Cm = Mh.Data[Mp];
                                }
                                if (Rp == 0)
                                {
                                    p++;
                                    if (NumberOfHRMSSignalSamples.Count > p)
                                        Rp = NumberOfHRMSSignalSamples[p];
                                }
                            }
                            // Only the percentage dictionaries receive this order, because doRMS
                            // is false.
                            _HarmonicsRMSPerVecotr.Add(_PlusLine.HarmonicList[pi], percentVector);
                            _HarmonicsRMSPerSumTimeDuration.Add(_PlusLine.HarmonicList[pi], durationTimesPercent);
                            _HarmonicsRMSPerMinValue.Add(_PlusLine.HarmonicList[pi], percentMin);
                            _HarmonicsRMSPerMaxValue.Add(_PlusLine.HarmonicList[pi], percentMax);
                        }
                    }

                    // Plus-only orders except DC and the fundamental.
                    for (int i = 0; i < _PlusActiveHarmonicList.Length; i++)
                    {
                        int pi = _PlusActiveHarmonicListPlace[i];
                        int p = _PlusActiveHarmonicList[i];
                        if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                        {
                            Harmonic Ph = _PlusLine.ActiveHarmonicHelper[p];
                            int Ci = 0;
                            int Pp = 0, z = 0;
                            int Cp = Ph.Data[Pp];
                            // In this loop z is the fundamental segment cursor and cycleIndex the
                            // cycle index, the reverse of the combined path's naming.
                            int Rp = NumberOfHRMSSignalSamples[z];
                            double[] percentVector = null;
                            // Sized by NumberOfCycles here, while the combined path sizes by
                            // Ph.Cycles.
                            if (IsBinaryState) percentVector = new double[NumberOfCycles];
                            int cycleIndex = 0;
                            double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;
                            while (Ci < NumberOfCycles)
                            {
                                double currDuration = 0.0;
                                double Pr = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 1]);
                                double Pi = FENROBEXConverters.Convert511ToDouble(Ph.Data[Pp + 2]);
                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Pr /= 3.0;
                                    Pi /= 3.0;
                                }
                                Pr *= Pr;
                                Pi *= Pi;
                                double CV = Math.Sqrt(Pr + Pi) * _PlusLine.NominalDouble;
                                double PV = double.NaN;
                                if (fundamentalRMS[z] != 0)
                                {
                                    PV = CV / fundamentalRMS[z] * 100.0;
                                }
                                // Two-way merge of the plus run and the fundamental segment.
                                int mc = Math.Min(Cp, Rp);
                                for (int k = 0; k < mc; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        percentVector[cycleIndex] = PV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (PV < percentMin) percentMin = PV;
                                if (PV > percentMax) percentMax = PV;
                                durationTimesPercent += PV * currDuration;
                                Ci += mc;
                                Cp -= mc;
                                Rp -= mc;
                                if (Cp == 0)
                                {
                                    Pp += 3;
                                    if (Ph.Data.Length > Pp)
                                        Cp = Ph.Data[Pp];
                                }
                                if (Rp == 0)
                                {
                                    z++;
                                    if (NumberOfHRMSSignalSamples.Count > z)
                                        Rp = NumberOfHRMSSignalSamples[z];
                                }
                            }
                            // Stored under the merged order in the percentage dictionaries only.
                            _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                            _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], durationTimesPercent);
                            _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], percentMin);
                            _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], percentMax);
                        }
                    }

                    // Minus-only orders except DC and the fundamental.
                    for (int i = 0; i < _MinusActiveHarmonicList.Length; i++)
                    {
                        int pi = _MinusActiveHarmonicListPlace[i];
                        int p = _MinusActiveHarmonicList[i];
                        if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                        {
                            Harmonic Mh = _MinusLine.ActiveHarmonicHelper[p];

                            int Ci = 0;
                            int Mp = 0, z = 0;
                            int Cm = Mh.Data[Mp];
                            int Rp = NumberOfHRMSSignalSamples[z];
                            double[] percentVector = null;
                            if (IsBinaryState) percentVector = new double[NumberOfCycles];
                            int cycleIndex = 0;
                            double percentMax = double.MinValue, percentMin = double.MaxValue, durationTimesPercent = 0.0;
                            while (Ci < NumberOfCycles)
                            {
                                double currDuration = 0.0;

                                double Mr = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 1]);
                                double Mi = FENROBEXConverters.Convert511ToDouble(Mh.Data[Mp + 2]);

                                if (VoltageCurrent == VoltageCurrent.Current)
                                {
                                    Mr /= 3.0;
                                    Mi /= 3.0;
                                }

                                Mr *= Mr;
                                Mi *= Mi;

                                double CV = Math.Sqrt(Mr + Mi) * _MinusLine.NominalDouble;
                                double PV = double.NaN;
                                if (fundamentalRMS[z] != 0)
                                {
                                    PV = CV / fundamentalRMS[z] * 100.0;
                                }
                                // The segment ends at the shorter of the minus run and the
                                // fundamental segment.
                                int mc = Math.Min(Cm, Rp);
                                for (int k = 0; k < mc; k++)
                                {
                                    if (IsBinaryState)
                                    {
                                        percentVector[cycleIndex] = PV;
                                    }
                                    currDuration += _DurationVector[cycleIndex];
                                    cycleIndex++;
                                }
                                if (PV < percentMin) percentMin = PV;
                                if (PV > percentMax) percentMax = PV;
                                durationTimesPercent += PV * currDuration;
                                Ci += mc;
                                Cm -= mc;
                                Rp -= mc;
                                if (Cm == 0)
                                {
                                    Mp += 3;
                                    if (Mh.Data.Length > Mp)
                                        Cm = Mh.Data[Mp];
                                }
                                if (Rp == 0)
                                {
                                    z++;
                                    if (NumberOfHRMSSignalSamples.Count > z)
                                        Rp = NumberOfHRMSSignalSamples[z];
                                }
                            }
                            // Percentage results only, keyed by the merged order.
                            _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                            _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], durationTimesPercent);
                            _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], percentMin);
                            _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], percentMax);
                        }
                    }
                }
            }
            // Percentage only with no fundamental on either line. Every order except DC and the
            // fundamental gets NaN arrays and NaN aggregates.
            if ((doRMS == false) && (doPercentage == true) && (_PlusLine.IndexOfFirstHarmonic == -1) && (_MinusLine.IndexOfFirstHarmonic == -1))
            {
                // No harmonic stream is read in this block. Each order's results are NaN from the
                // start.
                for (int i = 0; i < _PlusIntersectHarmonicList.Length; i++)
                {
                    int pi = _PlusIntersectHarmonicList[i];
                    int mi = _MinusIntersectHarmonicList[i];
                    if ((_PlusLine.HarmonicList[pi] != 0) && (_PlusLine.HarmonicList[pi] != 1))
                    {
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[NumberOfCycles];
                        // Without IsBinaryState there is no array to fill, and only the NaN
                        // aggregates are stored.
                        if (percentVector != null)
                            for (int z = 0; z < NumberOfCycles; z++)
                            { percentVector[z] = double.NaN; }
                        // Keys match those the fundamental-present path would use, so the
                        // summaries find the same orders.
                        _HarmonicsRMSPerVecotr.Add(_PlusLine.HarmonicList[pi], percentVector);
                        _HarmonicsRMSPerSumTimeDuration.Add(_PlusLine.HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_PlusLine.HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_PlusLine.HarmonicList[pi], double.NaN);
                    }
                }

                // Plus-only orders except DC and the fundamental, stored as NaN.
                for (int i = 0; i < _PlusActiveHarmonicList.Length; i++)
                {
                    int pi = _PlusActiveHarmonicListPlace[i];
                    int p = _PlusActiveHarmonicList[i];
                    if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                    {
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[NumberOfCycles];
                        if (percentVector != null)
                            for (int z = 0; z < NumberOfCycles; z++)
                            { percentVector[z] = double.NaN; }
                        _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                        _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], double.NaN);
                    }
                }

                // Minus-only orders except DC and the fundamental, likewise NaN.
                for (int i = 0; i < _MinusActiveHarmonicList.Length; i++)
                {
                    int pi = _MinusActiveHarmonicListPlace[i];
                    int m = _MinusActiveHarmonicList[i];
                    if ((_HarmonicList[pi] != 0) && (_HarmonicList[pi] != 1))
                    {
                        double[] percentVector = null;
                        if (IsBinaryState) percentVector = new double[NumberOfCycles];
                        if (percentVector != null)
                            for (int z = 0; z < NumberOfCycles; z++)
                            {
                                percentVector[z] = double.NaN;
                            }
                        _HarmonicsRMSPerVecotr.Add(_HarmonicList[pi], percentVector);
                        _HarmonicsRMSPerSumTimeDuration.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMinValue.Add(_HarmonicList[pi], double.NaN);
                        _HarmonicsRMSPerMaxValue.Add(_HarmonicList[pi], double.NaN);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the computed results into each requested summary. Each flag is handled
        /// independently.
        /// </summary>
        public override void SummUpHarmonics()
        {
            // The single-order RMS summaries are filled only when that output was requested.
            if (_DoHarmonicRMS)
            {
                SummUpRMSHarmonics();
            }
            // The percentage summary is filled from the percentage dictionaries and falls back to
            // zeros or NaN as described there.
            if (_DoHarmonicPrecentageRMS)
            {
                SummUpPrecentageRMSHarmonics();
            }
            // The all-orders RMS summary receives every key the RMS dictionaries hold.
            if (_DoHarmonicRMSAll)
            {
                SummUpRMSAllHarmonics();
            }
            // The all-orders percentage summary receives every key the percentage dictionaries
            // hold.
            if (_DoHarmonicPrecentageRMSAll)
            {
                SummUpPrecentageRMSAllHarmonics();
            }
        }
        /// <summary>
        /// Orders requested in the summary but not computed are filled with an all-zero array of
        /// NumberOfCycles entries and marked AllZeros.
        /// </summary>
        public void SummUpRMSHarmonics()
        {
            // The loop runs over the keys the summary asks for, not over the computed ones, so
            // uncomputed orders still get an entry.
            foreach (int key in _SummaryDataRMSSingleHarmonics.Keys)
            {
                if (_HarmonicsRMSVecotr.ContainsKey(key))
                {
                    // The array reference is handed over as is, so the summary and the dictionary
                    // share one array until the next CalculateHarmonics replaces it.
                    _SummaryDataRMSSingleHarmonics[key].Data = _HarmonicsRMSVecotr[key];
                    _SummaryDataRMSSingleHarmonics[key].SumTimesDuration = _HarmonicsRMSSumTimeDuration[key];
                    _SummaryDataRMSSingleHarmonics[key].Min = _HarmonicsRMSMinValue[key];
                    _SummaryDataRMSSingleHarmonics[key].Max = _HarmonicsRMSMaxValue[key];
                    // Every entry gets the same chunk duration, which SumTimesDuration is divided
                    // by to give a mean.
                    _SummaryDataRMSSingleHarmonics[key].DurationInSeconds = _ChunkDuration;
                    _SummaryDataRMSSingleHarmonics[key].Mode = SummaryData.SummaryMode.StandardData;
                }
                else
                {
                    // A new array for each missing key, with all entries 0.0 by default.
                    _SummaryDataRMSSingleHarmonics[key].Data = new double[NumberOfCycles];
                    _SummaryDataRMSSingleHarmonics[key].SumTimesDuration = 0.0;
                    _SummaryDataRMSSingleHarmonics[key].Min = 0.0;
                    _SummaryDataRMSSingleHarmonics[key].Max = 0.0;
                    _SummaryDataRMSSingleHarmonics[key].DurationInSeconds = _ChunkDuration;
                    _SummaryDataRMSSingleHarmonics[key].Mode = SummaryData.SummaryMode.AllZeros;
                }
            }
        }
        public void SummUpPrecentageRMSHarmonics()
        {
            // One array is shared by every missing key. It is NaN-filled only when neither line
            // has a fundamental; otherwise it stays at the default zeros.
            double[] missingKeyData = new double[NumberOfCycles];
            // When neither line has a fundamental, every missing key is reported as NaN.
            if (_PlusLine.IndexOfFirstHarmonic == -1 && _MinusLine.IndexOfFirstHarmonic == -1)
            { for (int i = 0; i < NumberOfCycles; i++) { missingKeyData[i] = double.NaN; } }

            foreach (int key in _SummaryDataHarmonicsPrecentage.Keys)
            {
                // Computed orders are copied as stored, including any NaN entries.
                if (_HarmonicsRMSPerVecotr.ContainsKey(key))
                {
                    _SummaryDataHarmonicsPrecentage[key].Data = _HarmonicsRMSPerVecotr[key];
                    _SummaryDataHarmonicsPrecentage[key].SumTimesDuration = _HarmonicsRMSPerSumTimeDuration[key];
                    _SummaryDataHarmonicsPrecentage[key].Min = _HarmonicsRMSPerMinValue[key];
                    _SummaryDataHarmonicsPrecentage[key].Max = _HarmonicsRMSPerMaxValue[key];
                    _SummaryDataHarmonicsPrecentage[key].DurationInSeconds = _ChunkDuration;
                    _SummaryDataHarmonicsPrecentage[key].Mode = SummaryData.SummaryMode.StandardData;
                }
                else
                {
                    _SummaryDataHarmonicsPrecentage[key].Data = missingKeyData;
                    // With no fundamental, missing percentages are reported as NaN. With a
                    // fundamental, missing percentages are reported as zero.
                    if (_PlusLine.IndexOfFirstHarmonic == -1 && _MinusLine.IndexOfFirstHarmonic == -1)
                    {
                        _SummaryDataHarmonicsPrecentage[key].SumTimesDuration = double.NaN;
                        _SummaryDataHarmonicsPrecentage[key].Min = double.NaN;
                        _SummaryDataHarmonicsPrecentage[key].Max = double.NaN;
                        _SummaryDataHarmonicsPrecentage[key].DurationInSeconds = _ChunkDuration;
                        _SummaryDataHarmonicsPrecentage[key].Mode = SummaryData.SummaryMode.AllNaNs;
                    }
                    else
                    {
                        _SummaryDataHarmonicsPrecentage[key].SumTimesDuration = 0.0;
                        _SummaryDataHarmonicsPrecentage[key].Min = 0.0;
                        _SummaryDataHarmonicsPrecentage[key].Max = 0.0;
                        _SummaryDataHarmonicsPrecentage[key].DurationInSeconds = _ChunkDuration;
                        _SummaryDataHarmonicsPrecentage[key].Mode = SummaryData.SummaryMode.AllZeros;
                    }
                }
            }
        }
        /// <summary>
        /// Publishes every computed order, including DC (0) and the fundamental (1) when they were
        /// computed.
        /// </summary>
        public void SummUpRMSAllHarmonics()
        {
            // Every computed order is published, and no zero fills are added for uncomputed
            // orders.
            foreach (int key in _HarmonicsRMSVecotr.Keys)
            {
                _SummaryDataRMSAllHarmonics.AddData(key, _HarmonicsRMSVecotr[key]);
                _SummaryDataRMSAllHarmonics.AddSumTimesDuration(key, _HarmonicsRMSSumTimeDuration[key]);
                _SummaryDataRMSAllHarmonics.AddMin(key, _HarmonicsRMSMinValue[key]);
                _SummaryDataRMSAllHarmonics.AddMax(key, _HarmonicsRMSMaxValue[key]);
                // The same chunk duration is reassigned on each pass. The summary object holds one
                // value for all keys.
                _SummaryDataRMSAllHarmonics.DurationInSeconds = _ChunkDuration;
                _SummaryDataRMSAllHarmonics.AddMode(key, SummaryDataHarmonic.SummaryMode.StandardData);
            }
        }
        public void SummUpPrecentageRMSAllHarmonics()
        {
            // Publishes every percentage key, including the NaN entries from the no-fundamental
            // paths.
            foreach (int key in _HarmonicsRMSPerVecotr.Keys)
            {
                _SummaryDataRMSPrecentageAllHarmonics.AddData(key, _HarmonicsRMSPerVecotr[key]);
                _SummaryDataRMSPrecentageAllHarmonics.AddSumTimesDuration(key, _HarmonicsRMSPerSumTimeDuration[key]);
                _SummaryDataRMSPrecentageAllHarmonics.AddMin(key, _HarmonicsRMSPerMinValue[key]);
                _SummaryDataRMSPrecentageAllHarmonics.AddMax(key, _HarmonicsRMSPerMaxValue[key]);
                _SummaryDataRMSPrecentageAllHarmonics.DurationInSeconds = _ChunkDuration;
                _SummaryDataRMSPrecentageAllHarmonics.AddMode(key, SummaryDataHarmonic.SummaryMode.StandardData);
            }
        }

        /// <summary>
        /// Empties the RMS and percentage result dictionaries so that the Add calls in CalculateHarmonics do not
        /// hit keys from an earlier chunk.
        /// </summary>
        private void InitializeHarmonicsValues()
        {
            // Clearing, rather than reallocating, keeps the same dictionary objects. The
            // All-summary methods read them by reference.
            _HarmonicsRMSVecotr.Clear();
            _HarmonicsRMSSumTimeDuration.Clear();
            _HarmonicsRMSMinValue.Clear();
            _HarmonicsRMSMaxValue.Clear();
            _HarmonicsRMSPerVecotr.Clear();
            _HarmonicsRMSPerSumTimeDuration.Clear();
            _HarmonicsRMSPerMinValue.Clear();
            _HarmonicsRMSPerMaxValue.Clear();
        }
    }
}
