/*
 * Computes per-cycle power values from one voltage and one current spectrum and hands them to
 * summary and statistics objects. Construction, or InitializeData, intersects the two harmonic
 * lists into a sorted common list. It also maps each common position to the matching position in
 * each source's Real and Image arrays, and finds the positions of DC, harmonic 1 and the first
 * higher harmonic. Nothing is computed until InitializeSummary calls or the Do setters enable it,
 * and the summary initialisers also register summing callbacks. Per cycle, NextCycle advances the
 * sources, Calculate fills cached values guarded by validity flags, and SummUp feeds every
 * registered summary with the voltage cycle duration as weight. Reset clears everything including
 * the sources, so InitializeData must run before the object is used again.
 */
using FENROBEX.Server.Common.Data.Codes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Pairs one voltage and one current spectrum and derives per-cycle active, reactive, apparent
    /// power and power factor, in total, fundamental-only and harmonic-only forms. Each cycle runs
    /// NextCycle, then Calculate, then SummUp.
    /// </summary>
    public class SignalDataPower: ISignalBase, ISignalPowerBase
    {
        /// <summary>
        /// Summing callbacks added by the InitializeSummary methods, one per enabled summary kind.
        /// SummUp invokes each of them with the cycle duration. Because it is a set, the order in
        /// which the callbacks run is not specified, so no callback may depend on another having
        /// run first.
        /// </summary>
        private HashSet<delegate_SummUp> _Delegetas;

        // needed for calculations
        private SignalDataBase _Voltage;
        /// <summary>
        /// Together with _Voltage, the two spectra read by every calculation. Only the voltage
        /// supplies the cycle count, cycle duration and start and end times that this object
        /// reports.
        /// </summary>
        private SignalDataBase _Current;
        /// <summary>
        /// This object's own cycle counter. NextCycle compares it with each source's counter to
        /// decide whether that source still needs advancing.
        /// </summary>
        private int _CurrentCycle;
        /// <summary>
        /// Sorted harmonic numbers present in both sources. Every per-harmonic array and index
        /// below is a position in this list, not a harmonic number.
        /// </summary>
        private int[] _HarmonicList;
        /// <summary>
        /// For each position in _HarmonicList, the index of that harmonic in the voltage Real and
        /// Image arrays. The current map below does the same for the current arrays, and both have
        /// the same length as _HarmonicList.
        /// </summary>
        private int[] _ActiveHarmonicListVoltage;
        private int[] _ActiveHarmonicListCurrent;

        // output data

        // power - active
        #region output
        private double _ActivePower;
        /// <summary>
        /// Fundamental-only result, written only by CalculateFundamental from the harmonic 1 entry.
        /// </summary>
        private double _ActivePowerFundamental;
        /// <summary>
        /// Sum over harmonics above 1 only, built inside the harmonic loops of
        /// CalculateAllAndHarmonics.
        /// </summary>
        private double _HarmonicsActivePower;
        /// <summary>
        /// Scaled active power per common harmonic, indexed by position in _HarmonicList. It is
        /// null after InitializeParameters until CalculateAllAndHarmonics allocates it.
        /// </summary>
        private double[] _ActivePowerSingleHarmonic;
        
        // power - reactive
        private double _ReactivePower;
        private double _ReactivePowerFundamental;
        private double _HarmonicsReactivePower;
        /// <summary>
        /// Scaled reactive power per common harmonic. The DC entry is never written, so it keeps
        /// the 0 of the freshly allocated array.
        /// </summary>
        private double[] _ReactivePowerSingleHarmonic;
        
        // power - apparent
        private double _ApparentPower;
        private double _ApparentPowerFundamental;
        /// <summary>
        /// Product of the two sources' RMSHarmonics values. It feeds both the harmonic reactive
        /// magnitude and the harmonic power factor.
        /// </summary>
        private double _HarmonicsApparentPower;
        
        
        // power factor
        private double _PowerFactor;
        /// <summary>
        /// Power factors are |P/S| carrying the sign of the matching reactive power, so each lies
        /// in the range -1 to 1 when P does not exceed S, or is NaN when the total S is 0.
        /// </summary>
        private double _PowerFactorFundamental;
        private double _HarmonicsPowerFactor;

      
        // sign of the reactive power, needed for the power factor
        private double _ReactivePowerSign;
        /// <summary>
        /// Each sign field holds +1 or -1 once the reactive step has run, and 0 after
        /// InitializeParameters.
        /// </summary>
        private double _ReactivePowerSignHarmonics;
        private double _ReactivePowerFundamentalSign;
        #endregion 

        // enables for various calculations
        private bool _DoActivePower;
        /// <summary>
        /// Enable flags read by Calculate and SummUp. The summary initialisers and the public
        /// setters turn them on, and InitializeNeeded turns all of them off.
        /// </summary>
        private bool _DoReactivePower;
        private bool _DoApparentPower;
        private bool _DoPowerFactor;
        private bool _DoActivePowerFundamental;
        private bool _DoReactivePowerFundamental;
        private bool _DoApparentPowerFundamental;
        private bool _DoPowerFactorFundamental;
        /// <summary>
        /// Statistic flags select the extra AddValue calls at the end of SummUp. They do not start
        /// any calculation on their own, so each statistic initialiser also sets the matching
        /// calculation flag.
        /// </summary>
        private bool _DoActivePowerStatistic;
        private bool _DoReactivePowerStatistic;
        private bool _DoApparentPowerStatistic;
        private bool _DoPowerFactorStatistic;

        #region needed summary data
        // active power
        private SummaryData _SummaryDataActivePower;
        private SummaryData _SummaryDataActivePowerHarmonic;
        private SummaryData _SummaryDataActivePowerFundamental;
        /// <summary>
        /// Keyed by harmonic number, unlike the per-harmonic arrays, which are keyed by position.
        /// </summary>
        private Dictionary<int, SummaryData> _SummaryDataActivePowerSingleHarmonic;

        // reactive power
        private SummaryData _SummaryDataReActivePower;
        private SummaryData _SummaryDataReActiveRePowerHarmonic;
        private SummaryData _SummaryDataReActivePowerFundamental;
        private Dictionary<int, SummaryData> _SummaryDataReActivePowerSingleHarmonic;

        // power - apparent
        private SummaryData _SummaryDataApparentPower;
        private SummaryData _SummaryDataApparentPowerHarmonic;
        private SummaryData _SummaryDataApparentPowerFundamental;

        // power factor
        private SummaryData _SummaryDataPowerFactor;
        private SummaryData _SummaryDataPowerFactorHarmonic;
        private SummaryData _SummaryDataPowerFactorFundamental;

        // power - all harmonics
        private SummaryDataHarmonic _SummaryDataActivePowerAllHarmonics;
        /// <summary>
        /// Whole-spectrum summaries that receive every common harmonic on each cycle, tagged with
        /// its harmonic number.
        /// </summary>
        private SummaryDataHarmonic _SummaryDataReactivePowerAllHarmonics;

        // power - statistics
        protected ClassA.SummaryDataStatistics _SummaryDataActivePowerStatistics;
        /// <summary>
        /// These four statistics objects are not cleared by InitializeSummaries, so they survive
        /// Reset.
        /// </summary>
        protected ClassA.SummaryDataStatistics _SummaryDataReactivePowerStatistics;
        protected ClassA.SummaryDataStatistics _SummaryDataApparentPowerStatistics;
        protected ClassA.SummaryDataStatistics _SummaryDataPowerFactorStatistics;
        #endregion

        // needed data members for single harmonic summaries
        private List<int> _SingleHarmonicActivePowerList;
        /// <summary>
        /// Requested harmonic numbers in the order they were first requested. SummUp walks these
        /// lists, and each entry has one summary in the matching dictionary.
        /// </summary>
        private List<int> _SingleHarmonicReActivePowerList;

        // validity
        private bool _IsActiveValid;
        /// <summary>
        /// Validity flags cache results within a cycle. Each Calculate step runs only while its
        /// flag is false, and InitializeParameters clears all of them.
        /// </summary>
        private bool _IsReactiveValid;
        private bool _IsApparentValid;
        private bool _IsPowerFactorValid;
        private bool _IsActiveFundamentalValid;
        private bool _IsReactiveFundamentalValid;       
        private bool _IsApparentFundamentalValid;
        private bool _IsPowerFactorFundamentalValid;

        /// <summary>
        /// Positions in _HarmonicList, or -1 when that harmonic is not common to both sources. For
        /// a common list {0,1,3,5} they are 0, 1 and 2.
        /// </summary>
        private int _IndexOfDC = -1;
        private int _IndexOfFirstHarmonic = -1;
        private int _IndexOfFirstHarmonicGreaterThanOne = -1;

        /// <summary>
        /// Reported through IsInitialized.
        /// </summary>
        private bool _IsInitialized;

        // constructor    
        public SignalDataPower(SignalDataBase Voltage, SignalDataBase Current)
        {
            // The constructor leaves every calculation disabled and registers no summaries, so
            // Calculate and SummUp do nothing until summaries are initialised.
            _Voltage = Voltage;
            _Current = Current;
            _CurrentCycle = 0;
            InitializeNeeded();
            InitializeParameters();
            InitializeDelegates();

            // define the list of harmonic active in calculations
            _HarmonicList = IntersectList(_Voltage.HarmonicList, _Current.HarmonicList);

            // make the active index maps
            int NumHarmonics = _HarmonicList.Length;
            // Both maps are allocated to the common length so that position i refers to the same
            // harmonic in every array.
            _ActiveHarmonicListVoltage = new int[_HarmonicList.Length];
            _ActiveHarmonicListCurrent = new int[_HarmonicList.Length];

            // These maps hold, for each common harmonic, its position in the voltage arrays and in
            // the current arrays. With the example above, voltage positions are {1,3,4} and
            // current positions are {0,1,2}. The pointers only move forward, so each source list
            // has to be ascending for the scan to find every match.
            int indexV = 0;
            int indexC = 0;
            for (int i = 0; i < NumHarmonics; i++)
            {
                if (indexV < _Voltage.HarmonicList.Length)
                {
                    // Each common harmonic comes from both source lists, so the forward scan stops
                    // on its match. The step after storing moves the pointer past that match, so
                    // the next search starts at the following entry.
                    while (_HarmonicList[i] != _Voltage.HarmonicList[indexV])
                    {
                        indexV++;
                    }
                }
                _ActiveHarmonicListVoltage[i] = indexV;
                indexV++;
                // Same forward scan for the current source, run independently of the voltage
                // pointer.
                if (indexC < _Current.HarmonicList.Length)
                {
                    while (_HarmonicList[i] != _Current.HarmonicList[indexC])
                    {
                        indexC++;
                    }
                }
                _ActiveHarmonicListCurrent[i] = indexC;
                indexC++;
            }

            // define where the DC is (if exists)
            if (_HarmonicList.Length > 0)
            {
                // The list is sorted, so DC (harmonic 0) can only sit at position 0. If the list
                // is empty, the index keeps its previous value.
                if (_HarmonicList[0] == 0)
                {
                    _IndexOfDC = 0;
                }
                else
                {
                    _IndexOfDC = -1;
                }
            }

            // define where 1'st is located (if exists)
            // in the same loop define where 1'st greater then 1 is located (if exists)
            bool ToBreak = false;
            // Sorting puts harmonic 1 before any higher harmonic, so the loop can stop at the
            // first harmonic above 1. Everything from that index to the end is treated as the
            // "harmonics" part of the sums.
            for (int i = 0; (i < NumHarmonics) && (!ToBreak); i++)
            {
                // With a common list {0,1,3,5}, position 1 holds harmonic 1 and position 2 is the
                // first above 1. With {2,4} there is no harmonic 1 and position 0 is the first
                // above 1. With {0,1} there is none above 1, so that index stays -1.
                if (_HarmonicList[i] == 1)
                {
                    _IndexOfFirstHarmonic = i;
                }

                // A value that is neither 0 nor 1 must be above 1, because harmonic numbers here
                // are compared against 0 and 1 only and the list is sorted ascending.
                if ((_HarmonicList[i] != 0) && (_HarmonicList[i] != 1) && (_IndexOfFirstHarmonicGreaterThanOne == -1))
                {
                    _IndexOfFirstHarmonicGreaterThanOne = i;
                    ToBreak = true;
                }
            }

            // The set was already emptied by InitializeDelegates above, so this leaves it empty
            // again.
            _Delegetas = new HashSet<delegate_SummUp>();
            // Only Reset sets this flag to true. A freshly built instance reports false.
            _IsInitialized = false;
        }
        // calculation functions
        #region calculation functions
        public void NextCycle()
        {
            // index of the current cycle
            _CurrentCycle++;

            // go to the next cycle in current, voltage and power when needed
            if (_Voltage.CurrentCycle < _CurrentCycle)
            {
                // A source whose own counter has already reached this cycle is left as it is, so
                // each source moves forward at most once per call here.
                _Voltage.NextCycle();
            }

            if (_Current.CurrentCycle < _CurrentCycle)
            {
                _Current.NextCycle();
            }

            // A change in either harmonic set invalidates every cached result and the per-harmonic
            // arrays, so the next Calculate recomputes from scratch.
            if (_Current.IsHarmonicCycleChanged || _Voltage.IsHarmonicCycleChanged)
            {
                InitializeParameters();
            }
        }
        /// <summary>
        /// The total and harmonic part runs before the fundamental part. Both parts ask the sources
        /// for RMS values, and each part keeps its own validity flags.
        /// </summary>
        public void Calculate()
        {
            // The harmonic-only quantities have no flags of their own. They are produced only as a
            // side effect of this total calculation.
            if (_DoActivePower || _DoReactivePower || _DoApparentPower || _DoPowerFactor)
            {
                CalculateAllAndHarmonics(_DoActivePower, _DoReactivePower, _DoApparentPower, _DoPowerFactor);
            }            
            if (_DoActivePowerFundamental || _DoReactivePowerFundamental || _DoApparentPowerFundamental || _DoPowerFactorFundamental)
            {
                CalculateFundamental(_DoActivePowerFundamental, _DoReactivePowerFundamental, _DoApparentPowerFundamental, _DoPowerFactorFundamental);
            }
        }
        public void CalculateInSuppressMode()
        {
        }
        /// <summary>
        /// The values summed here are whatever the last Calculate left in the fields, so this must
        /// follow Calculate in the same cycle.
        /// </summary>
        public void SummUp()
        {
            // Registered summaries are fed before the statistics, and all of them use the voltage
            // cycle duration as the weight.
            foreach (delegate_SummUp _SummUp in _Delegetas)
            {
                _SummUp(CycleDuration);
            }

            // Statistics receive the same totals as the summaries. The power factor statistic, for
            // example, gets the signed total factor and not the harmonic or fundamental one.
            if (_DoActivePowerStatistic)
            {
                SummUpActivePowerStatistic(CycleDuration);
            }
            if (_DoReactivePowerStatistic)
            {
                SummUpReactivePowerStatistic(CycleDuration);
            }
            if (_DoApparentPowerStatistic)
            {
                SummUpApparentPowerStatistic(CycleDuration);
            }
            if (_DoPowerFactorStatistic)
            {
                SummUpPowerFactorStatistic(CycleDuration);
            }
        }
        public void SummUpInSuppressMode()
        {
        }
        /// <summary>
        /// Computes total and harmonic-only active, reactive, apparent power and power factor.
        /// Requested quantities pull in the ones they depend on, and values already marked valid in
        /// this cycle are not recomputed.
        /// </summary>
        public void CalculateAllAndHarmonics(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            // do we have need to do anything?
            if (!(DoActive || DoReactive || DoApparent || DoPowerFactor) || (_IsActiveValid && _IsApparentValid && _IsPowerFactorValid && _IsReactiveValid))
            {
                return;
            }

            // The arrays are read fresh on each call, so they belong to whatever cycle the sources
            // are on now. NextCycle must therefore have advanced them first.
            double[] vReal = _Voltage.Real;
            double[] vImage = _Voltage.Image;
            double[] cReal = _Current.Real;
            double[] cImage = _Current.Image;
            // The loop bound is the common list length, so indices run over positions in
            // _HarmonicList and are translated through the two maps before touching source arrays.
            int NumHarmonics = HarmonicList.Length;

            // These arrays are null after InitializeParameters. They are rebuilt only while their
            // values are invalid, so values computed earlier in the same cycle are kept.
            if (!_IsActiveValid)
            {
                // A new array starts as all zeros, so entries no branch writes, such as the
                // reactive DC entry, read as 0 in the summaries.
                _ActivePowerSingleHarmonic = new double[NumHarmonics];
            }
            if (!_IsReactiveValid)
            {
                _ReactivePowerSingleHarmonic = new double[NumHarmonics];
            }

            // preconidtions
            if (DoReactive)
            {
                DoApparent = true;
                DoActive = true;
            }
            if (DoPowerFactor)
            {
                DoApparent = true;
                DoActive = true;
                DoReactive = true;
            }

            // we need apparent and RMS calculated
            if (DoApparent && !_IsApparentValid)
            {
                // RMS values come from the source signals. RMSHarmonics feeds the harmonic-only
                // apparent power.
                _Voltage.CalculateRMSTHDKFactor(true, false, false);
                _Current.CalculateRMSTHDKFactor(true, false, false);
                // For example, RMS values 2 and 3 give an apparent power of 6 in the sources'
                // units, before any further scaling. Unlike P and Q, no nominal factor is applied
                // here.
                _ApparentPower = _Voltage.RMS * _Current.RMS;
                _HarmonicsApparentPower = _Voltage.RMSHarmonics * _Current.RMSHarmonics;
                _IsApparentValid = true;
            }

            // we need active calculated
            if (DoActive)
            {
                // Active and reactive sums are built in one pass over the harmonics, because Re
                // and Im of the same V·conj(I) product are computed together.
                if (DoReactive)
                {
                    // both reactive and active needed
                    if (!_IsActiveValid || !_IsReactiveValid)
                    {
                        // The DC term, when present, is always at position 0. It adds to both
                        // totals but fills only the active per-harmonic entry.
                        if (_IndexOfDC != -1)
                        {
                            double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfDC]];
                            double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfDC]];
                            double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfDC]];
                            double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfDC]];
                            // cphi is Re(V·conj(I)) and sphi is Im(V·conj(I)) for this line. For
                            // example, V=(1,0) and I=(0,-1) give cphi=0 and sphi=1.
                            double cphi = Cr * vr + Ci * vi;
                            double sphi = -Ci * vr + Cr * vi;
                            // Only the DC term is divided by √2. The fundamental and higher
                            // harmonics are added without that factor.
                            cphi /= Math.Sqrt(2.0);
                            sphi /= Math.Sqrt(2.0);
                            _ActivePower += cphi;
                            _ReactivePower += sphi;
                            _ActivePowerSingleHarmonic[_IndexOfDC] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        }
                        // The fundamental adds to the totals and fills both per-harmonic entries,
                        // but stays out of the harmonic-only sums.
                        if (_IndexOfFirstHarmonic != -1)
                        {
                            double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                            double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                            double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                            double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                            double cphi = Cr * vr + Ci * vi;
                            double sphi = -Ci * vr + Cr * vi;

                            _ActivePower += cphi;
                            _ReactivePower += sphi;
                            _ActivePowerSingleHarmonic[_IndexOfFirstHarmonic] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                            _ReactivePowerSingleHarmonic[_IndexOfFirstHarmonic] = sphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        }
                        // Since the common list is sorted, every position from this index to the
                        // end holds a harmonic above 1.
                        if (_IndexOfFirstHarmonicGreaterThanOne != -1)
                        {
                            for (int i = _IndexOfFirstHarmonicGreaterThanOne; i < NumHarmonics; i++)
                            {
                                double vr = vReal[_ActiveHarmonicListVoltage[i]];
                                double vi = vImage[_ActiveHarmonicListVoltage[i]];
                                double Cr = cReal[_ActiveHarmonicListCurrent[i]];
                                double Ci = cImage[_ActiveHarmonicListCurrent[i]];
                                double cphi = Cr * vr + Ci * vi;
                                double sphi = -Ci * vr + Cr * vi;
                                _ActivePower += cphi;
                                _ReactivePower += sphi;
                                _ActivePowerSingleHarmonic[i] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                                _ReactivePowerSingleHarmonic[i] = sphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;

                                // Only harmonics above 1 go into the harmonic totals. DC and the
                                // fundamental contribute only to the overall totals.
                                _HarmonicsActivePower += Cr * vr + Ci * vi;
                                _HarmonicsReactivePower += -Ci * vr + Cr * vi;
                            }
                        }
                        // The accumulated sums are in the sources' normalised units. They are
                        // scaled once here by the product of both nominals, while each
                        // per-harmonic entry was already scaled on its own.
                        _HarmonicsActivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        _HarmonicsReactivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        _ActivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        _ReactivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;

                        // At this point the reactive accumulator holds only the signed net sum. It
                        // is marked valid later, after the sign/magnitude step.
                        _IsActiveValid = true;
                    }
                }

                // only active power needed
                if (DoActive && !DoReactive && !_IsActiveValid)
                {
                    // This branch is the active-only version of the loop above, without the
                    // reactive sums.
                    if (_IndexOfDC != -1)
                    {
                        double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfDC]];
                        double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfDC]];
                        double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfDC]];
                        double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfDC]];
                        double cphi = Cr * vr + Ci * vi;
                        cphi /= Math.Sqrt(2.0);
                        _ActivePower += cphi;
                        _ActivePowerSingleHarmonic[_IndexOfDC] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                    }
                    if (_IndexOfFirstHarmonic != -1)
                    {
                        double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                        double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                        double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                        double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                        double cphi = Cr * vr + Ci * vi;
                        _ActivePower += cphi;
                        _ActivePowerSingleHarmonic[_IndexOfFirstHarmonic] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                    }
                    // Inside this loop the per-harmonic entries are scaled one by one, while the
                    // two running sums are scaled together after the loop.
                    if (_IndexOfFirstHarmonicGreaterThanOne != -1)
                    {
                        for (int i = _IndexOfFirstHarmonicGreaterThanOne; i < NumHarmonics; i++)
                        {
                            double vr = vReal[_ActiveHarmonicListVoltage[i]];
                            double vi = vImage[_ActiveHarmonicListVoltage[i]];
                            double Cr = cReal[_ActiveHarmonicListCurrent[i]];
                            double Ci = cImage[_ActiveHarmonicListCurrent[i]];
                            double cphi = Cr * vr + Ci * vi;
                                
                            _ActivePower += cphi;
                            _ActivePowerSingleHarmonic[i] = cphi * _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                            _HarmonicsActivePower += Cr * vr + Ci * vi;
                        }
                        _IsActiveValid = true;
                    }
                    // Scaling happens even when no harmonic above 1 exists, so DC-only or
                    // fundamental-only lists still produce scaled totals.
                    _HarmonicsActivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                    _ActivePower *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                    _IsActiveValid = true;
                }
            }

            // we need reactive power (the sign of the net value times the magnitude)
            if (DoReactive && (!_IsReactiveValid))
            {
                // Only the sign of the summed reactive value is kept. A zero sum is given a sign
                // of +1 because the direction is undefined.
                if (_ReactivePower != 0)
                {
                    _ReactivePower = Math.Sign(_ReactivePower);
                }
                else
                {
                    _ReactivePower = 1.0;    // not defined
                }
                // The harmonic-only reactive value follows the same rule with its own net sum and
                // its own sign.
                if (_HarmonicsReactivePower != 0)
                {
                    _HarmonicsReactivePower = Math.Sign(_HarmonicsReactivePower);
                }
                else
                {
                    _HarmonicsReactivePower = 1.0;    // not defined
                }
                // Both signs are saved before the magnitude step overwrites the two fields,
                // because the power factors need them later.
                _ReactivePowerSign = _ReactivePower;
                _ReactivePowerSignHarmonics = _HarmonicsReactivePower;

                // The magnitude comes from the power triangle. For example, S=10 and P=6 give Q=8,
                // which is then multiplied by the stored sign.
                double Q = _ApparentPower * _ApparentPower - _ActivePower * _ActivePower;                
                // For example, a harmonic apparent power of 5 and a harmonic active power of 3
                // give QH=16 and a magnitude of 4, carrying the harmonic sign.
                double QH = (_HarmonicsApparentPower * _HarmonicsApparentPower - _HarmonicsActivePower * _HarmonicsActivePower);
                // A small negative radicand, such as when P slightly exceeds S, gives 0 instead of
                // NaN.
                if (Q >= 0)
                {
                    _ReactivePower *= Math.Sqrt(Q);
                }
                else
                {
                    _ReactivePower = 0;
                }
                if (QH >= 0)
                {
                    _HarmonicsReactivePower *= Math.Sqrt(QH);
                }
                else
                {
                    _HarmonicsReactivePower = 0;
                }

                _IsReactiveValid = true;
            }

            // we need power factor
            if (DoPowerFactor && (!_IsPowerFactorValid))
            {
                // The power factor is |P/S| carrying the sign of the reactive power. For example,
                // P=6, S=10 and sign -1 give -0.6. When S=0 both factors become NaN. The test
                // checks only the total S, not the harmonic one.
                if (_ApparentPower != 0)
                {
                    // For example, P=-6, S=10 and sign +1 give 0.6, because the absolute value
                    // drops the sign of P.
                    _PowerFactor = Math.Abs(_ActivePower / _ApparentPower) * _ReactivePowerSign;
                    _HarmonicsPowerFactor = Math.Abs(_HarmonicsActivePower / _HarmonicsApparentPower) * _ReactivePowerSignHarmonics;
                }
                else
                {
                    _PowerFactor = double.NaN;
                    _HarmonicsPowerFactor = double.NaN;
                }
                // The flag is set in both branches, so a NaN result is cached for the rest of the
                // cycle like a number.
                _IsPowerFactorValid = true;
            }
        }
        /// <summary>
        /// Fundamental counterpart of CalculateAllAndHarmonics. It uses only the harmonic 1 entry
        /// and the sources' RMSFundamental values, and it has its own four validity flags.
        /// </summary>
        public void CalculateFundamental(bool DoActive, bool DoReactive, bool DoApparent, bool DoPowerFactor)
        {
            // do we have need to do anything?
            // are there any fundamentals at all?
            if (!(DoActive || DoReactive || DoApparent || DoPowerFactor) || (_IndexOfFirstHarmonic == -1) || (_IsActiveFundamentalValid && _IsApparentFundamentalValid && _IsPowerFactorFundamentalValid && _IsReactiveFundamentalValid))
            {
                return;
            }

            double[] vReal = _Voltage.Real;
            double[] vImage = _Voltage.Image;
            double[] cReal = _Current.Real;
            double[] cImage = _Current.Image;

            // precondinitons
            if (DoReactive)
            {
                // The same dependency rules as the totals: reactive needs P and S, and the power
                // factor needs all three plus the reactive sign.
                DoApparent = true;
                DoActive = true;
            }
            if (DoPowerFactor)
            {
                DoApparent = true;
                DoActive = true;
                DoReactive = true;
            }

            // we need apparent and RMS calculated
            if (DoApparent && !_IsApparentFundamentalValid)
            {
                _Voltage.CalculateRMSTHDKFactor(true, false, false);
                _Current.CalculateRMSTHDKFactor(true, false, false);
                // For example, fundamental RMS values 4 and 2 give 8.
                _ApparentPowerFundamental = _Voltage.RMSFundamental * _Current.RMSFundamental;
                _IsApparentFundamentalValid = true;
            }

            // we need active calculated
            if (DoActive)
            {
                if (DoReactive)
                {
                    // both reactive and active needed
                    if (!_IsActiveFundamentalValid || !_IsReactiveFundamentalValid)
                    {
                        double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                        double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                        double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                        double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];

                        // The fundamental uses the same Re/Im products as the totals, with no √2
                        // factor, and is scaled by the nominal product.
                        _ActivePowerFundamental = (Cr * vr + Ci * vi);
                        _ReactivePowerFundamental = (-Ci * vr + Cr * vi);
                        _ActivePowerFundamental *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
                        _ReactivePowerFundamental *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;
 
                        _IsActiveFundamentalValid = true;
                    }
                }

                // only active power
                if (DoActive && !DoReactive && (!_IsActiveFundamentalValid))
                {
                    double vr = vReal[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                    double vi = vImage[_ActiveHarmonicListVoltage[_IndexOfFirstHarmonic]];
                    double Cr = cReal[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];
                    double Ci = cImage[_ActiveHarmonicListCurrent[_IndexOfFirstHarmonic]];

                    _ActivePowerFundamental = Cr * vr + Ci * vi;
                    _ActivePowerFundamental *= _Voltage.NominalDoubleForPower * _Current.NominalDoubleForPower;                    

                    _IsActiveFundamentalValid = true;
                }
            }
            
            // we need reactive power (the sign of the net value times the magnitude)
            if (DoReactive && (!_IsReactiveFundamentalValid))
            {
                // This uses the same sign-then-magnitude rule as the totals, with S and P of the
                // fundamental. A zero net value takes sign +1.
                if (_ReactivePowerFundamental != 0)
                {
                    _ReactivePowerFundamental = Math.Sign(_ReactivePowerFundamental);
                }
                else
                {
                    _ReactivePowerFundamental = 1.0;    // not defined
                }

                // The sign is saved here because the magnitude step overwrites the field itself.
                _ReactivePowerFundamentalSign = _ReactivePowerFundamental;
                double Q = _ApparentPowerFundamental * _ApparentPowerFundamental - _ActivePowerFundamental * _ActivePowerFundamental;
                if (Q >= 0)
                {
                    _ReactivePowerFundamental *= Math.Sqrt(Q);
                }
                else
                {
                    _ReactivePowerFundamental = 0;
                }
                _IsReactiveFundamentalValid = true;
            }

            // we need power factor
            if (DoPowerFactor && (!_IsPowerFactorFundamentalValid))
            {
                // A zero fundamental apparent power yields NaN instead of dividing.
                if (_ApparentPowerFundamental != 0)
                {
                    // For example, P1=4, S1=5 and sign -1 give -0.8.
                    _PowerFactorFundamental = Math.Abs(_ActivePowerFundamental / _ApparentPowerFundamental) * _ReactivePowerFundamentalSign;
                }
                else
                {
                    _PowerFactorFundamental = double.NaN;
                }
                _IsPowerFactorFundamentalValid = true;
            }
        }
        public void CalculateHarmonics(bool IsBinaryState)
        {
        }
        public void SummUpHarmonics()
        {
        }
        #endregion

        // the output results and summaries
        #region output results before the cycle
        public double ActivePower
        {
            get
            {
                // The getters return the fields as last written. After InitializeParameters they
                // read 0 until Calculate runs with the matching flags enabled.
                return _ActivePower;
            }
        }
        public double ActivePowerFundamental
        {
            get
            {
                return _ActivePowerFundamental;
            }
        }
        public double HarmonicsActivePower
        {
            get
            {
                return _HarmonicsActivePower;
            }
        }
        public double ReactivePower
        {
            get
            {
                // Stays 0 in any cycle where no reactive calculation was requested. Otherwise it
                // is the signed triangle magnitude, not the raw summed value.
                return _ReactivePower; 
            }
        }
        public double ReactivePowerFundamental
        {
            get 
            { 
                return _ReactivePowerFundamental; 
            }
        }
        public double HarmonicsReactivePower
        {
            get
            {
                return _HarmonicsReactivePower;
            }
        }
        public double ApparentPower
        {
            get
            {
                // The apparent values carry no nominal scaling, unlike the active and reactive
                // ones.
                return _ApparentPower; 
            }
        }
        public double ApparentPowerFundamental
        {
            get
            {
                return _ApparentPowerFundamental;
            }
        }
        public double HarmonicsApparentPower
        {
            get
            {
                return _HarmonicsApparentPower;
            }
        }
        public double PowerFactor
        {
            get
            {
                return _PowerFactor;
            }
        }
        public double PowerFactorFundamental
        {
            get
            {
                return _PowerFactorFundamental;
            }
        }
        public double HarmonicsPowerFactor
        {
            get
            {
                // NaN in any cycle where the total apparent power was 0, whatever the harmonic
                // apparent power was.
                return _HarmonicsPowerFactor;
            }
        }
        #endregion

        // initialize summaries
        #region initialize summaries
        public void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The first call creates the summary, enables the calculation and registers the
            // summing delegate exactly once. Later calls only add attributes, and their AvgType is
            // not used.
            if (_SummaryDataActivePower == null)
            {
                _SummaryDataActivePower = new SummaryData(NumberOfCycles, AvgType);
                _DoActivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpActivePower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataActivePower.AddAttribute(Attribute);
        }
        /// <summary>
        /// Called through the delegate set with the voltage cycle duration as the weight.
        /// </summary>
        public void SummUpActivePower(double CurrentCycleDuration)
        {
            _SummaryDataActivePower.SummUp(_ActivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// The harmonic-only value comes out of the total calculation, so this enables
        /// _DoActivePower and not a harmonic flag.
        /// </summary>
        public void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerHarmonic == null)
            {
                _SummaryDataActivePowerHarmonic = new SummaryData(NumberOfCycles, AvgType);
                _DoActivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpHarmonicsActivePower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataActivePowerHarmonic.AddAttribute(Attribute);
        }
        public void SummUpHarmonicsActivePower(double CurrentCycleDuration)
        {
            _SummaryDataActivePowerHarmonic.SummUp(_HarmonicsActivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// This one enables the fundamental flag, so CalculateFundamental supplies the value.
        /// </summary>
        public void InitializeSummaryActivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerFundamental == null)
            {
                _SummaryDataActivePowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _DoActivePowerFundamental = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpActivePowerFundamental);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataActivePowerFundamental.AddAttribute(Attribute);
        }
        public void SummUpActivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataActivePowerFundamental.SummUp(_ActivePowerFundamental, CurrentCycleDuration);
        }
        /// <summary>
        /// The per-harmonic array is filled by the total active calculation, which is why the first
        /// request turns on _DoActivePower.
        /// </summary>
        public void InitializeSummaryActivePowerSingleHarmonic(int _SingleHarmonic, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The container and its delegate are created on the first request. Each harmonic
            // number then gets its own summary once, and duplicate requests only add attributes.
            if (_SummaryDataActivePowerSingleHarmonic == null)
            {
                _DoActivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpActivePowerSingleHarmonic);
                _Delegetas.Add(_SummUp);
                _SingleHarmonicActivePowerList = new List<int>();
                _SummaryDataActivePowerSingleHarmonic = new Dictionary<int, SummaryData>();
                
            }
            if (!_SingleHarmonicActivePowerList.Contains(_SingleHarmonic))
            {
                _SingleHarmonicActivePowerList.Add(_SingleHarmonic);
                SummaryData _SummaryData = new SummaryData(NumberOfCycles, AvgType);
                // A new per-harmonic summary starts in AllZeros mode. It switches to StandardData
                // the first time a non-zero value arrives, and nothing switches it back.
                _SummaryData.Mode = SummaryData.SummaryMode.AllZeros;
                _SummaryDataActivePowerSingleHarmonic.Add(_SingleHarmonic, _SummaryData);
            }
            _SummaryDataActivePowerSingleHarmonic[_SingleHarmonic].AddAttribute(Attribute);
        }
        public void SummUpActivePowerSingleHarmonic(double CurrentCycleDuration)
        {
            // A requested harmonic that is missing from the common list is summed as 0 for this
            // cycle, so its summary still advances one step per cycle.
            foreach (int _SingleHarmonic in _SingleHarmonicActivePowerList)
            {
                bool bExit = false;
                // Linear search of the common list by harmonic number. With the list {0,1,3,5}, a
                // request for 3 reads position 2, and a request for 7 finds nothing.
                for (int index = 0; (!bExit) && (index < HarmonicList.Length); index++)
                {
                    if (_SingleHarmonic == HarmonicList[index])
                    {
                        bExit = true;
                        // This reads the array filled by Calculate in the same cycle. SummUp
                        // therefore has to follow Calculate.
                        double value = _ActivePowerSingleHarmonic[index];
                        if (value != 0)
                        {
                            _SummaryDataActivePowerSingleHarmonic[_SingleHarmonic].Mode = SummaryData.SummaryMode.StandardData;
                        }
                        _SummaryDataActivePowerSingleHarmonic[_SingleHarmonic].SummUp(value, CurrentCycleDuration);
                    }
                }
                if (!bExit)
                {
                    _SummaryDataActivePowerSingleHarmonic[_SingleHarmonic].SummUp(0, CurrentCycleDuration);
                }
            }
        }
        /// <summary>
        /// The first call creates the whole-spectrum summary and registers its callback. Later
        /// calls only add attributes.
        /// </summary>
        public void InitializeSummaryActivePowerAllHarmonics(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerAllHarmonics == null)
            {
                _DoActivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpActivePowerAllHarmonic);
                _Delegetas.Add(_SummUp);
                _SummaryDataActivePowerAllHarmonics = new SummaryDataHarmonic(NumberOfCycles, AvgType);
            }
            _SummaryDataActivePowerAllHarmonics.AddAttribute(Attribute);
        }
        public void SummUpActivePowerAllHarmonic(double CurrentCycleDuration)
        {
            // Every common harmonic is passed with its harmonic number, so the summary is keyed by
            // harmonic number and not by position.
            for (int index = 0; index < HarmonicList.Length; index++)
            {
                int HarmNumber = HarmonicList[index];
                // The array exists here because the initialiser set _DoActivePower, so Calculate
                // allocated and filled it earlier in the cycle.
                double value = _ActivePowerSingleHarmonic[index];
                _SummaryDataActivePowerAllHarmonics.SummUp(HarmNumber, value, CurrentCycleDuration);
            }     
        }
        /// <summary>
        /// Statistics take a step setting instead of an attribute and an averaging type, and they
        /// are fed directly by SummUp rather than through the delegate set.
        /// </summary>
        public void InitializeSummaryActivePowerStatistic(FENROBEX.Server.Common.Data.StatisticDataStep Step)
        {
            // statistics
            if (_SummaryDataActivePowerStatistics == null)
            {
                _SummaryDataActivePowerStatistics = new ClassA.SummaryDataStatistics(Step);
            }
            // Unlike the summary initialisers, every call sets the flags and overwrites the start
            // and end times. Only the statistics object itself is created once.
            _DoActivePower = true;
            _DoActivePowerStatistic = true;
            // since we have one V and I, both will have the same start/end times
            _SummaryDataActivePowerStatistics.StartTime = _Voltage.SignalStartTime;
            _SummaryDataActivePowerStatistics.EndTime = _Voltage.SignalEndTime;

        }
        public void SummUpActivePowerStatistic(double CurrentCycleDuration)
        {
            // The statistic receives the scaled total active power weighted by the cycle duration.
            _SummaryDataActivePowerStatistics.AddValue(_ActivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// Enables the reactive calculation, which in turn forces active and apparent power to be
        /// computed in Calculate.
        /// </summary>
        public void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActivePower == null)
            {
                _SummaryDataReActivePower = new SummaryData(NumberOfCycles, AvgType);
                _DoReactivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpReactivePower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataReActivePower.AddAttribute(Attribute);
        }
        public void SummUpReactivePower(double CurrentCycleDuration)
        {
            _SummaryDataReActivePower.SummUp(_ReactivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// The harmonic reactive value is only produced by the total reactive path, so this enables
        /// _DoReactivePower.
        /// </summary>
        public void InitializeSummaryHarmonicsReActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActiveRePowerHarmonic == null)
            {
                _SummaryDataReActiveRePowerHarmonic = new SummaryData(NumberOfCycles, AvgType);
                _DoReactivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpHarmonicsReActivePower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataReActiveRePowerHarmonic.AddAttribute(Attribute);
        }
        public void SummUpHarmonicsReActivePower(double CurrentCycleDuration)
        {
            _SummaryDataReActiveRePowerHarmonic.SummUp(_HarmonicsReactivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// Enables only the fundamental reactive flag. CalculateFundamental then also computes the
        /// fundamental active and apparent power it needs.
        /// </summary>
        public void InitializeSummaryReactivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActivePowerFundamental == null)
            {
                _SummaryDataReActivePowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _DoReactivePowerFundamental = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpReactivePowerFundamental);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataReActivePowerFundamental.AddAttribute(Attribute);
        }
        public void SummUpReactivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataReActivePowerFundamental.SummUp(_ReactivePowerFundamental, CurrentCycleDuration);
        }
        /// <summary>
        /// This mirrors the active single-harmonic setup, with its own list and dictionary.
        /// </summary>
        public void InitializeSummaryReActivePowerSingleHarmonic(int _SingleHarmonic, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReActivePowerSingleHarmonic == null)
            {
                _DoReactivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpReActivePowerSingleHarmonic);
                _Delegetas.Add(_SummUp);
                _SingleHarmonicReActivePowerList = new List<int>();
                _SummaryDataReActivePowerSingleHarmonic = new Dictionary<int, SummaryData>();
            }
            if (!_SingleHarmonicReActivePowerList.Contains(_SingleHarmonic))
            {
                _SingleHarmonicReActivePowerList.Add(_SingleHarmonic);
                SummaryData _SummaryData = new SummaryData(NumberOfCycles, AvgType);
                _SummaryData.Mode = SummaryData.SummaryMode.AllZeros;
                _SummaryDataReActivePowerSingleHarmonic.Add(_SingleHarmonic, _SummaryData);
            }
            _SummaryDataReActivePowerSingleHarmonic[_SingleHarmonic].AddAttribute(Attribute);
        }
        public void SummUpReActivePowerSingleHarmonic(double CurrentCycleDuration)
        {
            // Missing harmonics are summed as 0, and the mode changes from AllZeros only on a
            // non-zero value.
            foreach (int _SingleHarmonic in _SingleHarmonicReActivePowerList)
            {
                bool bExit = false;
                for (int index = 0; (!bExit) && (index < HarmonicList.Length); index++)
                {
                    if (_SingleHarmonic == HarmonicList[index])
                    {
                        bExit = true;
                        // The reactive DC entry is never written, so a request for harmonic 0
                        // always sums 0 and its summary stays in AllZeros mode.
                        double value = _ReactivePowerSingleHarmonic[index];
                        if (value != 0)
                        {
                            _SummaryDataReActivePowerSingleHarmonic[_SingleHarmonic].Mode = SummaryData.SummaryMode.StandardData;
                        }
                        _SummaryDataReActivePowerSingleHarmonic[_SingleHarmonic].SummUp(value, CurrentCycleDuration);
                    }
                }
                if (!bExit)
                {
                    _SummaryDataReActivePowerSingleHarmonic[_SingleHarmonic].SummUp(0, CurrentCycleDuration);
                }
            }
        }
        public void InitializeSummaryReactivePowerAllHarmonics(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReactivePowerAllHarmonics == null)
            {
                _DoReactivePower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpReactivePowerAllHarmonic);
                _Delegetas.Add(_SummUp);
                _SummaryDataReactivePowerAllHarmonics = new SummaryDataHarmonic(NumberOfCycles, AvgType);
            }
            _SummaryDataReactivePowerAllHarmonics.AddAttribute(Attribute);
        }
        /// <summary>
        /// Every common harmonic is passed, so the DC entry, when present, always arrives as 0.
        /// </summary>
        public void SummUpReactivePowerAllHarmonic(double CurrentCycleDuration)
        {
            for (int index = 0; index < HarmonicList.Length; index++)
            {
                int HarmNumber = HarmonicList[index];
                double value = _ReactivePowerSingleHarmonic[index];
                _SummaryDataReactivePowerAllHarmonics.SummUp(HarmNumber, value, CurrentCycleDuration);
            } 
        }
        /// <summary>
        /// The signed reactive total is the value this statistic receives each cycle.
        /// </summary>
        public void InitializeSummaryReactivePowerStatistic(FENROBEX.Server.Common.Data.StatisticDataStep Step)
        {
            // statistics
            if (_SummaryDataReactivePowerStatistics == null)
            {
                _SummaryDataReactivePowerStatistics = new ClassA.SummaryDataStatistics(Step);
            }
            _DoReactivePower = true;
            _DoReactivePowerStatistic = true;
            // since we have one V and I, both will have the same start/end times
            _SummaryDataReactivePowerStatistics.StartTime = _Voltage.SignalStartTime;
            _SummaryDataReactivePowerStatistics.EndTime = _Voltage.SignalEndTime;
        }
        public void SummUpReactivePowerStatistic(double CurrentCycleDuration)
        {
            _SummaryDataReactivePowerStatistics.AddValue(_ReactivePower, CurrentCycleDuration);
        }
        /// <summary>
        /// Apparent power alone does not enable the active calculation, so with only this summary
        /// Calculate computes S and the harmonic S and nothing else.
        /// </summary>
        public void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPower == null)
            {
                _SummaryDataApparentPower = new SummaryData(NumberOfCycles, AvgType);
                _DoApparentPower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpApparentPower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataApparentPower.AddAttribute(Attribute);
        }
        public void SummUpApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataApparentPower.SummUp(_ApparentPower, CurrentCycleDuration);
        }
        /// <summary>
        /// Enables the same total apparent calculation, since the harmonic apparent power is
        /// produced alongside the total.
        /// </summary>
        public void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPowerHarmonic == null)
            {
                _SummaryDataApparentPowerHarmonic = new SummaryData(NumberOfCycles, AvgType);
                _DoApparentPower = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpHarmonicsApparentPower);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataApparentPowerHarmonic.AddAttribute(Attribute);
        }
        public void SummUpHarmonicsApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerHarmonic.SummUp(_HarmonicsApparentPower, CurrentCycleDuration);
        }
        public void InitializeSummaryApparentPowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPowerFundamental == null)
            {
                _SummaryDataApparentPowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _DoApparentPowerFundamental = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpApparentPowerFundamental);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataApparentPowerFundamental.AddAttribute(Attribute);
        }
        public void SummUpApparentPowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerFundamental.SummUp(_ApparentPowerFundamental, CurrentCycleDuration);
        }
        public void InitializeSummaryApparentPowerStatistic(FENROBEX.Server.Common.Data.StatisticDataStep Step)
        {
            // statistics
            if (_SummaryDataApparentPowerStatistics == null)
            {
                _SummaryDataApparentPowerStatistics = new ClassA.SummaryDataStatistics(Step);
            }
            _DoApparentPower = true;
            _DoApparentPowerStatistic = true;
            // since we have one V and I, both will have the same start/end times
            _SummaryDataApparentPowerStatistics.StartTime = _Voltage.SignalStartTime;
            _SummaryDataApparentPowerStatistics.EndTime = _Voltage.SignalEndTime;
        }
        public void SummUpApparentPowerStatistic(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerStatistics.AddValue(_ApparentPower, CurrentCycleDuration);
        }
        /// <summary>
        /// Enabling the power factor makes Calculate compute active, reactive and apparent totals
        /// as well.
        /// </summary>
        public void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactor== null)
            {
                _SummaryDataPowerFactor = new SummaryData(NumberOfCycles, AvgType);
                _DoPowerFactor = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpPowerFactor);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataPowerFactor.AddAttribute(Attribute);
        }
        public void SummUpPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactor.SummUp(_PowerFactor, CurrentCycleDuration);
        }
        /// <summary>
        /// Uses the total power factor flag, because the harmonic factor is computed in the same
        /// step as the total one.
        /// </summary>
        public void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactorHarmonic == null)
            {
                _SummaryDataPowerFactorHarmonic = new SummaryData(NumberOfCycles, AvgType);
                _DoPowerFactor = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpHarmonicsPowerFactor);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataPowerFactorHarmonic.AddAttribute(Attribute);
        }
        public void SummUpHarmonicsPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorHarmonic.SummUp(_HarmonicsPowerFactor, CurrentCycleDuration);
        }
        /// <summary>
        /// Enables the fundamental power factor, which pulls in the other three fundamental
        /// quantities in CalculateFundamental.
        /// </summary>
        public void InitializeSummaryPowerFactorFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactorFundamental == null)
            {
                _SummaryDataPowerFactorFundamental = new SummaryData(NumberOfCycles, AvgType);
                _DoPowerFactorFundamental = true;
                delegate_SummUp _SummUp = new delegate_SummUp(SummUpPowerFactorFundamental);
                _Delegetas.Add(_SummUp); 
            }
            _SummaryDataPowerFactorFundamental.AddAttribute(Attribute);
        }
        public void SummUpPowerFactorFundamental(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorFundamental.SummUp(_PowerFactorFundamental, CurrentCycleDuration);
        }
        /// <summary>
        /// Like the other statistic initialisers, repeated calls keep the existing object and
        /// overwrite its start and end times with the voltage's.
        /// </summary>
        public void InitializeSummaryPowerFactorStatistic(FENROBEX.Server.Common.Data.StatisticDataStep Step)
        {
            // statistics
            if (_SummaryDataPowerFactorStatistics == null)
            {
                _SummaryDataPowerFactorStatistics = new ClassA.SummaryDataStatistics(Step);
            }
            _DoPowerFactor = true;
            _DoPowerFactorStatistic = true;
            // since we have one V and I, both will have the same start/end times
            _SummaryDataPowerFactorStatistics.StartTime = _Voltage.SignalStartTime;
            _SummaryDataPowerFactorStatistics.EndTime = _Voltage.SignalEndTime;
        }
        public void SummUpPowerFactorStatistic(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorStatistics.AddValue(_PowerFactor, CurrentCycleDuration);
        }
        #endregion

        // getting summaries
        #region getting summaries
        public SummaryData SummaryActivePower
        {
            get
            {
                // Each summary getter returns null until its initialiser has been called.
                return _SummaryDataActivePower;
            }
        }
        public SummaryData SummaryHarmonicsActivePower
        {
            get
            {
                return _SummaryDataActivePowerHarmonic;
            }
        }
        public SummaryData SummaryActivePowerFundamental
        {
            get
            {
                return _SummaryDataActivePowerFundamental;
            }
        }
        /// <summary>
        /// An unregistered harmonic number throws instead of returning null.
        /// </summary>
        public SummaryData SummaryActivePowerSingleHarmonic(int HarmonicNumber)
        {
            // If no single-harmonic summary was ever requested, the dictionary is null and this
            // call throws NullReferenceException before the check runs.
            if (!_SummaryDataActivePowerSingleHarmonic.ContainsKey(HarmonicNumber))
            {
                throw new Exception("Harmonic Number was not found");
            }
            return _SummaryDataActivePowerSingleHarmonic[HarmonicNumber];
        }
        public SummaryData SummaryReActivePower
        {
            get
            {
                return _SummaryDataReActivePower;
            }
        }
        public SummaryData SummaryHarmonicsReActivePower
        {
            get
            {
                return _SummaryDataReActiveRePowerHarmonic;
            }
        }
        public SummaryData SummaryReActivePowerFundamental
        {
            get
            {
                return _SummaryDataReActivePowerFundamental;
            }
        }
        public SummaryData SummaryReActivePowerSingleHarmonic(int HarmonicNumber)
        {
            // Same lookup for the reactive dictionary, keyed by harmonic number.
            if (!_SummaryDataReActivePowerSingleHarmonic.ContainsKey(HarmonicNumber))
            {
                throw new Exception("Harmonic Number was not found");
            }
            return _SummaryDataReActivePowerSingleHarmonic[HarmonicNumber];
        }
        public SummaryData SummaryApparentPower
        {
            get
            {
                return _SummaryDataApparentPower;
            }
        }
        public SummaryData SummaryHarmonicsApparentPower
        {
            get
            {
                return _SummaryDataApparentPowerHarmonic;
            }
        }
        public SummaryData SummaryApparentPowerFundamental
        {
            get
            {
                return _SummaryDataApparentPowerFundamental;
            }
        }
        public SummaryData SummaryPowerFactor
        {
            get
            {
                return _SummaryDataPowerFactor;
            }
        }
        public SummaryData SummaryHarmonicsPowerFactor
        {
            get
            {
                return _SummaryDataPowerFactorHarmonic;
            }
        }
        public SummaryData SummaryPowerFactorFundamental
        {
            get
            {
                return _SummaryDataPowerFactorFundamental;
            }
        }
        public SummaryDataHarmonic SummaryActivePowerAllHarmonics
        {
            get
            {
                // Null until InitializeSummaryActivePowerAllHarmonics is called.
                return _SummaryDataActivePowerAllHarmonics;
            }
        }
        public SummaryDataHarmonic SummaryReactivePowerAllHarmonics
        {
            get
            {
                return _SummaryDataReactivePowerAllHarmonics;
            }
        }
        public ClassA.SummaryDataStatistics SummaryActivePowerStatistics
        {
            get
            {
                // Unlike the other summaries, Reset does not null these statistics objects.
                return _SummaryDataActivePowerStatistics;
            }
        }
        public ClassA.SummaryDataStatistics SummaryReactivePowerStatistics
        {
            get
            {
                return _SummaryDataReactivePowerStatistics;
            }
        }
        public ClassA.SummaryDataStatistics SummaryApparentPowerStatistics
        {
            get
            {
                return _SummaryDataApparentPowerStatistics;
            }
        }
        public ClassA.SummaryDataStatistics SummaryPowerFactorStatistics
        {
            get
            {
                return _SummaryDataPowerFactorStatistics;
            }
        }
        #endregion

        // common properties
        #region common properties
        public int NumberOfCycles
        {
            get
            {
                // Every summary is sized from this value when it is created. After Reset the
                // voltage reference is null, so this throws until InitializeData supplies a
                // source.
                return _Voltage.NumberOfCycles;
            }
        }
        public int CurrentCycle
        {
            get
            {
                return _CurrentCycle;
            }
        }
        public double CycleDuration
        {
            get
            {
                // Only the voltage duration is used. The current source's duration is never
                // consulted.
                return _Voltage.CycleDuration;
            }
        }
        public bool IsFirstCycle
        {
            get
            {
                // Reset and InitializeData both set the counter back to 0, which makes this true
                // again.
                return (_CurrentCycle == 0);
            }
        }
        public bool IsLastCycle
        {
            get
            {
                // For example, with 10 cycles the last one is cycle 9. NextCycle increments first,
                // so cycle 0 is seen only before the first advance.
                return (_CurrentCycle == NumberOfCycles - 1);
            }
        }
        public int[] HarmonicList
        {
            get
            {
                // Returns the internal array itself, since arrays are reference types. Changing
                // its entries would desynchronise it from the index maps.
                return _HarmonicList;
            }
        }
        public long SignalStartTime
        {
            get
            {
                // Both times come from the voltage, and the statistic initialisers copy them the
                // same way.
                return _Voltage.SignalStartTime;
            }
        }
        public long SignalEndTime
        {
            get
            {
                return _Voltage.SignalEndTime;
            }
        }
        #endregion

        /// <summary>
        /// The setters only toggle the calculation. They neither register nor remove summaries, so
        /// turning a flag off while a summary is registered leaves it fed with stale or zero
        /// values.
        /// </summary>
        public bool DoActivePower
        {
            get
            {
                return _DoActivePower; 
            }
            set
            {
                // Setting a flag here is honoured by the next Calculate with the same dependency
                // rules. For example, DoReactivePower=true alone also causes active and apparent
                // power to be computed.
                _DoActivePower = value; 
            }
        }
        public bool DoReactivePower
        {
            get
            {
                return _DoReactivePower; 
            }
            set
            {
                _DoReactivePower = value; 
            }
        }
        public bool DoApparentPower
        {
            get
            {
                return _DoApparentPower; 
            }
            set
            {
                _DoApparentPower = value; 
            }
        }
        public bool DoPowerFactor
        {
            get
            {
                return _DoPowerFactor; 
            }
            set
            {
                _DoPowerFactor = value; 
            }
        }
        public bool DoActivePowerFundamental
        {
            get
            {
                return _DoActivePowerFundamental; 
            }
            set
            {
                _DoActivePowerFundamental = value; 
            }
        }
        public bool DoReactivePowerFundamental
        {
            get
            {
                return _DoReactivePowerFundamental; 
            }
            set
            {
                _DoReactivePowerFundamental = value; 
            }
        }
        public bool DoApparentPowerFundamental
        {
            get
            {
                return _DoApparentPowerFundamental; 
            }
            set
            {
                _DoApparentPowerFundamental = value; 
            }
        }
        public bool DoPowerFactorFundamental
        {
            get
            {
                return _DoPowerFactorFundamental; 
            }
            set
            {
                _DoPowerFactorFundamental = value; 
            }
        }

        // re-use
        #region public functions to facilitate re-use
        public virtual void Reset()
        {
            // Reset clears cached results, summaries, enable flags, callbacks and the source
            // references in that order. The object then needs InitializeData before the
            // InitializeSummary calls, because those read NumberOfCycles from the voltage.
            InitializeParameters();
            InitializeSummaries();
            InitializeNeeded();
            InitializeDelegates();
            InitializeInternalMembers();
            // InitializeData, which normally follows Reset, sets this flag back to false.
            _IsInitialized = true;
        }
        /// <summary>
        /// InitializeData rebuilds the same state as the constructor for a new voltage/current
        /// pair. Summaries are not cleared here.
        /// </summary>
        public void InitializeData(SignalDataBase Voltage, SignalDataBase Current)
        {
            // The counter restarts at 0, and all enable flags and cached results are cleared
            // before the new harmonic maps are built.
            _Voltage = Voltage;
            _Current = Current;
            _CurrentCycle = 0;
            InitializeNeeded();
            InitializeParameters();
            InitializeDelegates();

            // define the list of harmonic active in calculations
            _HarmonicList = IntersectList(_Voltage.HarmonicList, _Current.HarmonicList);

            // make the active index maps
            int NumHarmonics = _HarmonicList.Length;
            _ActiveHarmonicListVoltage = new int[_HarmonicList.Length];
            _ActiveHarmonicListCurrent = new int[_HarmonicList.Length];

            int indexV = 0;
            int indexC = 0;
            for (int i = 0; i < NumHarmonics; i++)
            {
                if (indexV < _Voltage.HarmonicList.Length)
                {
                    while (_HarmonicList[i] != _Voltage.HarmonicList[indexV])
                    {
                        indexV++;
                    }
                }
                _ActiveHarmonicListVoltage[i] = indexV;
                indexV++;
                if (indexC < _Current.HarmonicList.Length)
                {
                    while (_HarmonicList[i] != _Current.HarmonicList[indexC])
                    {
                        indexC++;
                    }
                }
                _ActiveHarmonicListCurrent[i] = indexC;
                indexC++;
            }

            // define where the DC is (if exists)
            _IndexOfDC = -1;
            _IndexOfFirstHarmonic = -1;
            _IndexOfFirstHarmonicGreaterThanOne = -1;
            if (_HarmonicList.Length > 0)
            {
                if (_HarmonicList[0] == 0)
                {
                    _IndexOfDC = 0;
                }
                else
                {
                    _IndexOfDC = -1;
                }
            }

            // define where 1'st is located (if exists)
            // in the same loop define where 1'st greater then 1 is located (if exists)
            bool ToBreak = false;
            for (int i = 0; (i < NumHarmonics) && (!ToBreak); i++)
            {
                if (_HarmonicList[i] == 1)
                {
                    _IndexOfFirstHarmonic = i;
                }

                if ((_HarmonicList[i] != 0) && (_HarmonicList[i] != 1) && (_IndexOfFirstHarmonicGreaterThanOne == -1))
                {
                    _IndexOfFirstHarmonicGreaterThanOne = i;
                    ToBreak = true;
                }
            }

            // Registered summing delegates are discarded, so summaries have to be initialised
            // again after this call.
            _Delegetas = new HashSet<delegate_SummUp>();
            _IsInitialized = false;
        }
        public bool IsInitialized
        {
            get
            {
                return _IsInitialized;
            }
        }

        // common tools
        private int[] IntersectList(int[] List1, int[] List2)
        {
            // Intersect also removes duplicates, so each harmonic number appears at most once in
            // the result.
            List<int> _List1 = new List<int>(List1);
            List<int> _List2 = new List<int>(List2);
            var results = _List1.Intersect(_List2).ToList();
            results.Sort();
            return results.ToArray();
        }

        // internal functions
        private void InitializeParameters()
        {
            // Accumulators must start at 0 because the calculations use +=. Without this reset,
            // values from one cycle would carry into the next.
            _IsActiveValid = false;
            _IsApparentValid = false;
            _IsPowerFactorValid = false;
            _IsReactiveValid = false;
            _IsActiveFundamentalValid = false;
            _IsReactiveFundamentalValid = false;
            _IsApparentFundamentalValid = false;
            _IsPowerFactorFundamentalValid = false;
            _ActivePower = 0;
            _ActivePowerFundamental = 0;
            _HarmonicsActivePower = 0;
            _ActivePowerSingleHarmonic = null;
            _ReactivePower = 0;
            _ReactivePowerFundamental = 0;
            _HarmonicsReactivePower = 0;
            _ReactivePowerSingleHarmonic = null;
            _ApparentPower = 0;
            _ApparentPowerFundamental = 0;
            _HarmonicsApparentPower = 0;
            _PowerFactor = 0;
            _PowerFactorFundamental = 0;
            _HarmonicsPowerFactor = 0;
            // A sign of 0 here means the reactive step has not run since the reset.
            _ReactivePowerSign = 0;
            _ReactivePowerSignHarmonics = 0;
            _ReactivePowerFundamentalSign = 0;
        }
        /// <summary>
        /// Clears both calculation and statistic flags but leaves the summary objects in place.
        /// </summary>
        private void InitializeNeeded()
        {
            // the user will request (by default) nothing, and then only activate what is neeed
            _DoActivePower = false;
            _DoReactivePower = false;
            _DoApparentPower = false;
            _DoPowerFactor = false;
            _DoActivePowerStatistic = false;
            _DoReactivePowerStatistic = false;
            _DoApparentPowerStatistic = false;
            _DoPowerFactorStatistic = false;
            _DoActivePowerFundamental = false;
            _DoReactivePowerFundamental = false;
            _DoApparentPowerFundamental = false;
            _DoPowerFactorFundamental = false;
        }
        /// <summary>
        /// Nulling these lets the next InitializeSummary call create a fresh summary and register
        /// its callback again. The four statistics objects are not included.
        /// </summary>
        private void InitializeSummaries()
        {
            // data for each channel
            _SummaryDataActivePower = null;
            _SummaryDataActivePowerHarmonic = null;
            _SummaryDataActivePowerFundamental = null;
            _SummaryDataActivePowerSingleHarmonic = null;
            _SummaryDataReActivePower = null;
            _SummaryDataReActiveRePowerHarmonic = null;
            _SummaryDataReActivePowerFundamental = null;
            _SummaryDataReActivePowerSingleHarmonic = null;
            _SummaryDataApparentPower = null;
            _SummaryDataApparentPowerHarmonic = null;
            _SummaryDataApparentPowerFundamental = null;
            _SummaryDataPowerFactor = null;
            _SummaryDataPowerFactorHarmonic = null;
            _SummaryDataPowerFactorFundamental = null;
            _SummaryDataActivePowerAllHarmonics = null;
            _SummaryDataReactivePowerAllHarmonics = null;
        }
        /// <summary>
        /// Empties the callback set. It does not touch the summary objects the callbacks referred
        /// to.
        /// </summary>
        private void InitializeDelegates()
        {
            _Delegetas = new HashSet<delegate_SummUp>();
        }
        /// <summary>
        /// Drops the source references and the harmonic maps. Until InitializeData supplies new
        /// sources, any call that reads a source throws NullReferenceException.
        /// </summary>
        private void InitializeInternalMembers()
        {
            _IndexOfDC = -1;
            _IndexOfFirstHarmonic = -1;
            _IndexOfFirstHarmonicGreaterThanOne = -1;
            _Voltage = null;
            _Current = null;
            _CurrentCycle = 0;
            _HarmonicList = null;
            _ActiveHarmonicListVoltage = null;
            _ActiveHarmonicListCurrent = null;
        }
        #endregion

        // internal classes for re-use
        #region public classes for re-use
        private delegate void delegate_SummUp(double Duration);
        #endregion
    }
}
