/*
 * Computes power quantities for one cycle from the complex spectra of a voltage channel and a
 * current channel. Per bin it derives active and reactive power, then apparent power, a signed
 * power-factor figure and a THD-adjusted variant of it, resistance, and fundamental impedance and
 * admittance. The constructor captures both channels' cycle data and a map from harmonic positions
 * to spectrum bins. CheckParameters or the Do* setters choose what is wanted, and Calculate runs
 * CalculateAllAndHarmonics once under a lock. That method first resolves dependencies between
 * quantities, then fills totals, fundamental parts, harmonics parts and per-harmonic arrays in a
 * fixed order, each step guarded by a validity flag.
 */
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.Structures;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Linq;
using System.Numerics;


namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals
{
    /// <summary>
    /// Holds one cycle's results. Nothing in the class resets the validity flags or the run-once
    /// flag, so each quantity is computed at most once per instance.
    /// </summary>
    public class SignalCyclePower : ICycleSignal, ICyclePower {
        #region Fields
        /// <summary>
        /// The channels supply RMS, THD and the cycle spectra. Several Do* setters also switch on
        /// RMS calculation in both channels.
        /// </summary>
        private SignalCycleVirtualChannel _voltageSignal;
        private SignalCycleVirtualChannel _currentSignal;

        /// <summary>
        /// Spectra captured in the constructor. Real and Image are indexed by bin numbers taken
        /// from the active harmonic lists, not directly by harmonic number.
        /// </summary>
        private FENROBEX.Data.MathProcessor.SignalCycleData _voltageCycle;
        private FENROBEX.Data.MathProcessor.SignalCycleData _currentCycle;
        /// <summary>
        /// Flags that choose what to compute. CalculateAllAndHarmonics also sets some of the
        /// per-harmonic flags on this same object, so the object is shared with whoever supplied
        /// it.
        /// </summary>
        private CalculateParameters _params;

        /// <summary>
        /// Guards the first Calculate run together with _isExecutingCalculation.
        /// </summary>
        private object _claculationLock;
        /// <summary>
        /// Becomes true after the first Calculate finishes. Once it is true, Calculate returns at
        /// once, including when nothing was computed.
        /// </summary>
        private bool _isExecutingCalculation;
        /// <summary>
        /// Harmonic numbers, one per position, and the per-harmonic result arrays use the same
        /// positions. Array.BinarySearch in the Single* methods needs this array sorted ascending.
        /// </summary>
        private int[] _harmonicList;
        /// <summary>
        /// For each position in _harmonicList, this gives the bin index into the voltage spectrum.
        /// Position i here and position i in the current list refer to the same harmonic.
        /// </summary>
        private int[] _activeHarmonicListVoltage;
        private int[] _activeHarmonicListCurrent;
        /// <summary>
        /// These three are positions in _harmonicList for the DC term, the fundamental and the
        /// first harmonic above one. A value of -1 means that part is absent, and every step that
        /// uses it is skipped.
        /// </summary>
        private int _indexOfDC;
        private int _indexOfFirstHarmonic;
        private int _indexOfFirstHarmonicGreaterThanOne;

        /// <summary>
        /// Totals are built with += across bins. They rely on starting at zero from the constructor
        /// and on each block running only once, which the validity flags enforce.
        /// </summary>
        private double _activePowerValue;
        private double _reactivePowerValue;
        private double _apparentPowerValue;
        private double _powerFactorValue;
        private double _powerFactorTrueValue;
        private double _resistanceValue;

        /// <summary>
        /// Each harmonics part is computed as total minus fundamental, so when a DC bin exists it
        /// includes the DC term.
        /// </summary>
        private double _activePowerHarmonicsValue;
        private double _reactivePowerHarmonicsValue;
        private double _apparentPowerHarmonicsValue;
        private double _powerFactorHarmonicsValue;
        private double _resistanceHarmonicsValue;
        
        /// <summary>
        /// Each fundamental value is taken from the single fundamental bin and assigned, not
        /// accumulated.
        /// </summary>
        private double _activePowerFundamentalValue;
        private double _reactivePowerFundamentalValue;
        private double _apparentPowerFundamentalValue;
        private double _powerFactorFundamentalValue;
        private double _resistanceFundamentalValue;

        private double _impedanceRealValue;
        private double _impedanceImaginaryValue;
        private double _admittanceRealValue;
        private double _admittanceImaginaryValue;

        /// <summary>
        /// Each flag is set once its quantity is computed. Every block checks its flag, so a second
        /// pass neither recomputes a quantity nor doubles the += totals.
        /// </summary>
        private bool _isActivePowerValid;
        private bool _isReactivePowerValid;
        private bool _isApparentPowerValid;
        private bool _isPowerFactorValid;
        private bool _isPowerFactorTrueValid;
        private bool _isResistanceValid;
        private bool _isImpedanceValid;
        private bool _isAdmittanceValid;

        /// <summary>
        /// These arrays stay null until a calculation requests them. They are then allocated with
        /// one entry per harmonic position.
        /// </summary>
        private double[] _harmonicsActivePowerValue;
        private double[] _harmonicsReactivePowerValue;
        private double[] _harmonicsApparentPowerValue;
        private double[] _harmonicsPowerFactorValue;

        #endregion




        /// <summary>
        /// harmonicsStruct must match the layout of both channels' cycle data. Every bin index in
        /// the two active lists has to fall inside the Real and Image arrays, or the calculation
        /// throws IndexOutOfRangeException.
        /// </summary>
        public SignalCyclePower(SignalCycleVirtualChannel voltageSignal, SignalCycleVirtualChannel currentSignal, PowerSignalHarmonicsStruct harmonicsStruct) {
            this._voltageSignal = voltageSignal;
            this._currentSignal = currentSignal;

            // The cycle data are read once here. The calculation uses these fields, not whatever
            // the channels expose as CycleData at calculation time.
            this._voltageCycle = this._voltageSignal.CycleData;
            this._currentCycle = this._currentSignal.CycleData;
            this._harmonicList = harmonicsStruct.HarmonicList;
            this._activeHarmonicListVoltage = harmonicsStruct.ActiveHarmonicListVoltage;
            this._activeHarmonicListCurrent = harmonicsStruct.ActiveHarmonicListCurrent;
            this._indexOfDC = harmonicsStruct.IndexOfDC;
            this._indexOfFirstHarmonic = harmonicsStruct.IndexOfFirstHarmonic;
            this._indexOfFirstHarmonicGreaterThanOne = harmonicsStruct.IndexOfFirstHarmonicGreaterThanOne;

            // Starting at zero is required because the totals are summed with += during the
            // calculation.
            this._activePowerValue = 0;
            this._reactivePowerValue = 0;
            this._apparentPowerValue = 0;
            this._powerFactorValue = 0;
            this._powerFactorTrueValue = 0;
            this._resistanceValue = 0;

            this._activePowerHarmonicsValue = 0;
            this._reactivePowerHarmonicsValue = 0;
            this._apparentPowerHarmonicsValue = 0;
            this._powerFactorHarmonicsValue = 0;
            this._resistanceHarmonicsValue = 0;

            
            this._activePowerFundamentalValue = 0;
            this._reactivePowerFundamentalValue = 0;
            this._apparentPowerFundamentalValue = 0;
            this._powerFactorFundamentalValue = 0;
            this._resistanceFundamentalValue = 0;

            // While these stay null, the GetAll* methods return null arrays, and the Single*
            // methods return 0.0 only for harmonics that are not in the list.
            this._harmonicsActivePowerValue = null;
            this._harmonicsReactivePowerValue = null;
            this._harmonicsApparentPowerValue = null;
            this._harmonicsPowerFactorValue = null;

            this._isActivePowerValid = false;
            this._isReactivePowerValid = false;
            this._isApparentPowerValid = false;
            this._isPowerFactorValid = false;
            this._isPowerFactorTrueValid = false;
            this._isResistanceValid = false;
            this._isImpedanceValid = false;
            this._isAdmittanceValid = false;


            this._claculationLock = new Object();
            this._isExecutingCalculation = false;
        }

        bool ICycleSignal.IsCalcFlicker {
            get;
            set;
        }


        #region Property
        public SignalCycleVirtualChannel VoltageSignal {
            get { return this._voltageSignal; }
        }

        public SignalCycleVirtualChannel CurrentSignal {
            get { return this._currentSignal; }
        }

        public FENROBEX.Data.MathProcessor.SignalCycleData VoltageCycle {
            get { return this._voltageCycle; }
        }

        public FENROBEX.Data.MathProcessor.SignalCycleData CurrentCycle {
            get { return this._currentCycle; }
        }

        /// <summary>
        ///     Gets the active power value in Waats.
        /// </summary>
        public double ActivePowerValue {
            get { return this._activePowerValue; }
        }

        /// <summary>
        ///     Gets the reactive power value in VAr.
        /// </summary>
        public double ReactivePowerValue {
            get { return this._reactivePowerValue; }
        }

        /// <summary>
        ///     Gets the apparent power value in VA.
        /// </summary>
        public double ApparentPowerValue {
            get { return this._apparentPowerValue; }
        }

        /// <summary>
        ///     Gets the power factor. The power factor is the ratio of the working power to the apparent power.
        /// </summary>
        public double PowerFactorValue {
            // Holds what CalculatePowerFactorValue returns: P/S minus one, with the sign of Q
            // applied. See that method for worked numbers.
            get { return this._powerFactorValue; }
        }

        /// <summary>
        /// Set only when DoPowerFactorTrue is requested. It is derived from the fundamental P/S,
        /// the current channel's THD and the sign of the total reactive power.
        /// </summary>
        public double PowerFactorTrueValue {
            get { return _powerFactorTrueValue; }
        }

        /// <summary>
        ///     Gets the resistance in ohms.
        /// </summary>
        public double ResistanceValue {
            // NaN when active power is exactly zero. With IncludeDCInRMS it comes only from the DC
            // voltage bin.
            get { return this._resistanceValue; }
        }

        /// <summary>
        ///     Gets the harmonics active power value in Waats.
        /// </summary>
        public double ActivePowerHarmonicsValue {
            // Total minus fundamental, so the DC term is included when a DC bin exists.
            get { return this._activePowerHarmonicsValue; }
        }

        /// <summary>
        ///     Gets the harmonics reactive power value in VAr.
        /// </summary>
        public double ReactivePowerHarmonicsValue {
            get { return this._reactivePowerHarmonicsValue; }
        }

        /// <summary>
        ///     Gets the harmonics apparent power value in VA.
        /// </summary>
        public double ApparentPowerHarmonicsValue {
            get { return this._apparentPowerHarmonicsValue; }
        }

        /// <summary>
        ///     Gets the harmonics power factor. The power factor is the ratio of the working power to the apparent power.
        /// </summary>
        public double PowerFactorHarmonicsValue {
            get { return this._powerFactorHarmonicsValue; }
        }

        /// <summary>
        ///     Gets the harmonics resistance in ohm.
        /// </summary>
        public double ResistanceHarmonicsValue {
            get { return this._resistanceHarmonicsValue; }
        }

        /// <summary>
        ///     Gets the fundamental active power value in Watts.
        /// </summary>
        public double ActivePowerFundamentalValue {
            get { return this._activePowerFundamentalValue; }
        }

        /// <summary>
        ///     Gets the fundamental reactive power value in VArs.
        /// </summary>
        public double ReactivePowerFundamentalValue {
            get { return this._reactivePowerFundamentalValue; }
        }

        /// <summary>
        ///     Gets the fundamental apparent power value in VAs.
        /// </summary>
        public double ApparentPowerFundamentalValue {
            get { return this._apparentPowerFundamentalValue; }
        }

        /// <summary>
        ///     Gets the fundamental power factor. The power factor is the ratio of the working power to the apparent power.
        /// </summary>
        public double PowerFactorFundamentalValue {
            get { return this._powerFactorFundamentalValue; }
        }

        /// <summary>
        ///     Gets the fundamental resistance in ohms.
        /// </summary>
        public double ResistanceFundamentalValue {
            get { return this._resistanceFundamentalValue; }
        }

        /// <summary>
        /// Pass-through to the current channel; this class does not compute it.
        /// </summary>
        public double RMSI {
            get { return _currentSignal.RMSValue; }
        }

        /// <summary>
        /// Pass-through to the current channel's fundamental RMS.
        /// </summary>
        public double RMSFundamentalI {
            get { return _currentSignal.RMSFundamentalValue; }
        }
        #endregion

        #region Method
        /// <summary>
        /// Returns the internal arrays themselves, so a caller that writes into them changes this
        /// object's results. Index k of the values matches harmonic number _harmonicList[k]. The
        /// values array is null until the matching per-harmonic flag has been processed by a
        /// calculation.
        /// </summary>
        public void GetAllHarmonicsActivePowerValue(out int[] harmonicsIndex, out double[] activePowerValue) {
            harmonicsIndex = this._harmonicList;
            activePowerValue = this._harmonicsActivePowerValue;
        }

        public void GetAllHarmonicsReactivePowerValue(out int[] harmonicsIndex, out double[] reactivePowerValue) {
            harmonicsIndex = this._harmonicList;
            reactivePowerValue = this._harmonicsReactivePowerValue;
        }

        public void GetAllHarmonicsApparentPowerValue(out int[] harmonicsIndex, out double[] apparentPowerValue) {
            harmonicsIndex = this._harmonicList;
            apparentPowerValue = this._harmonicsApparentPowerValue;
        }

        /// <summary>
        /// Entries that were never computed read as NaN, because this array is filled with NaN when
        /// it is allocated.
        /// </summary>
        public void GetAllHarmonicsPowerFactorValue(out int[] harmonicsIndex, out double[] powerFactorValue) {
            harmonicsIndex = this._harmonicList;
            powerFactorValue = this._harmonicsPowerFactorValue;
        }

        /// <summary>
        /// BinarySearch returns a negative number for a harmonic that is not in the list, which
        /// gives 0.0. Example: with list {0, 1, 3, 5}, harmonic 3 maps to position 2, and harmonic
        /// 2 returns 0.0. A harmonic that is found needs its values array to exist, or the indexing
        /// throws NullReferenceException.
        /// </summary>
        public double SingleHarmonicsActivePowerValue(int harmonicNumber) {
            int index = Array.BinarySearch(this._harmonicList, harmonicNumber);
            if (index >= 0)
                return this._harmonicsActivePowerValue[index];
            else
                return 0.0;
        }

        /// <summary>
        /// Same lookup as the active-power version; a harmonic absent from the list yields 0.0.
        /// </summary>
        public double SingleHarmonicsReactivePowerValue(int harmonicNumber) {
            int index = Array.BinarySearch(this._harmonicList, harmonicNumber);
            if (index >= 0)
                return this._harmonicsReactivePowerValue[index];
            else
                return 0.0;
        }

        public double SingleHarmonicsApparentPowerValue(int harmonicNumber) {
            int index = Array.BinarySearch(this._harmonicList, harmonicNumber);
            if (index >= 0)
                return this._harmonicsApparentPowerValue[index];
            else
                return 0.0;
        }

        /// <summary>
        /// A harmonic absent from the list yields 0.0. A listed harmonic whose power factor was not
        /// computed yields NaN from the pre-filled array.
        /// </summary>
        public double SingleHarmonicsPowerFactorValue(int harmonicNumber) {
            int index = Array.BinarySearch(this._harmonicList, harmonicNumber);
            if (index >= 0)
                return this._harmonicsPowerFactorValue[index];
            else
                return 0.0;
        }

        /// <summary>
        ///     Sets a value indicating whether the active power, harmonics
        ///     active power and the fundamental active power value should be calculated.
        /// </summary>
        public bool DoActivePower {
            // Creates a parameter object on first use. A later CheckParameters call replaces it,
            // and any flags set here are lost.
            set {
                if (this._params == null)
                    this._params = new CalculateParameters();

                // One switch sets the total, fundamental and harmonics-part flags together. The
                // per-harmonic array flag DoHarmonicsActivePower is left alone, and RMS is not
                // switched on for this quantity.
                this._params.DoActivePower = value;
                this._params.DoActivePowerFundamental = value;
                this._params.DoActivePowerHarmonics = value;
            }
        }

        /// <summary>
        ///     Sets a value indicating whether the reactive power, harmonics
        ///     reactive power and the fundamental reactive power value should be calculated.
        /// </summary>
        public bool DoReactivePower {
            set {
                if (this._params == null)
                    this._params = new CalculateParameters();

                this._params.DoReactivePower = value;
                this._params.DoReactivePowerFundamental = value;
                this._params.DoReactivePowerHarmonics = value;

                // Setting true also turns on RMS in both channels. Setting false leaves the
                // channels' RMS setting as it was.
                if (value) {
                    this._voltageSignal.DoCalculateRMS = true;
                    this._currentSignal.DoCalculateRMS = true;
                }
            }
        }

        /// <summary>
        /// Sets the total, fundamental and harmonics-part apparent flags. The active and reactive
        /// flags it depends on are forced inside CalculateAllAndHarmonics, not here.
        /// </summary>
        public bool DoApparentPower {
            set {
                if (this._params == null)
                    this._params = new CalculateParameters();

                this._params.DoApparentPower = value;
                this._params.DoApparentPowerFundamental = value;
                this._params.DoApparentPowerHarmonics = value;

                if (value) {
                    this._voltageSignal.DoCalculateRMS = true;
                    this._currentSignal.DoCalculateRMS = true;
                }
            }
        }

        /// <summary>
        /// Power factor depends on P, Q and S, which CalculateAllAndHarmonics forces itself. Only
        /// these three flags and the RMS switches are set here.
        /// </summary>
        public bool DoPowerFactor {
            set {
                if (this._params == null)
                    this._params = new CalculateParameters();

                this._params.DoPowerFactor = value;
                this._params.DoPowerFactorHarmonics = value;
                this._params.DoPowerFactorFundamental = value;

                if (value) {
                    this._voltageSignal.DoCalculateRMS = true;
                    this._currentSignal.DoCalculateRMS = true;
                }
            }
        }

        /// <summary>
        /// Sets only the single true-PF flag. Its inputs, the fundamental P and S and the current
        /// channel's THD, are obtained during the calculation.
        /// </summary>
        public bool DoPowerFactorTrue {
            set {
                if (this._params == null)
                    this._params = new CalculateParameters();

                this._params.DoPowerFactorTrue = value;

                if (value) {
                    this._voltageSignal.DoCalculateRMS = true;
                    this._currentSignal.DoCalculateRMS = true;
                }
            }
        }

        //Impedance
        /// <summary>
        ///     Gets the impedance amplitude.
        /// </summary>
        public double ImpedanceAmpValue { get; private set; }

        /// <summary>
        ///     Gets the impedance angle.
        /// </summary>
        public double ImpedanceAngValue { get; private set; }

        /// <summary>
        ///     Gets the impedance real component.
        /// </summary>
        public double ImpedanceRealValue { get; private set; }

        /// <summary>
        ///     Gets the impedance imaginary component.
        /// </summary>
        public double ImpedanceImaginaryValue { get; private set; }

        //Admittance
        /// <summary>
        ///     Gets the admittance amplitude.
        /// </summary>
        public double AdmittanceAmpValue { get; private set; }

        /// <summary>
        ///     Gets the admittance angle.
        /// </summary>
        public double AdmittanceAngValue { get; private set; }

        /// <summary>
        ///     Gets the admittance real component.
        /// </summary>
        public double AdmittanceRealValue { get; private set; }

        /// <summary>
        ///     Gets the admittance imaginary component.
        /// </summary>
        public double AdmittanceImaginaryValue { get; private set; }

        public void InitTimes(long startTime, long endTime) {
            
        }

        /// <summary>
        /// Stores the caller's object by reference. Later calculation steps read it and may set its
        /// per-harmonic flags. This call or a Do* setter must come before the first Calculate.
        /// </summary>
        public void CheckParameters(CalculateParameters Params) {            
            this._params = Params;
        }

        /// <summary>
        ///     Performs all the calculation.
        /// </summary>
        public void Calculate() {
            // Double-checked flag: the unlocked read skips the lock once the work is done. The
            // re-read inside the lock stops a thread that was waiting on the lock from running the
            // work a second time.
            if (!this._isExecutingCalculation)
                lock (this._claculationLock)
                    if (!this._isExecutingCalculation) {
                        // With no parameters, nothing is computed, yet the flag below is still
                        // set, so later calls also compute nothing. Configure before the first
                        // call.
                        if (_params != null)
                            this.CalculateAllAndHarmonics();
                        // Full fence, so the result writes above are not moved after the flag
                        // write that lets other callers skip the lock.
                        System.Threading.Thread.MemoryBarrier();
                        this._isExecutingCalculation = true;
                    }
        }

        /// <summary>
        /// Public, so it can be called directly, which bypasses Calculate's lock and run-once flag.
        /// _params must be non-null, since the first statement reads it. The per-quantity validity
        /// flags still keep any result from being computed twice.
        /// </summary>
        public void CalculateAllAndHarmonics() {
            // Returns without touching any state when no output at all is requested.
            if(!_params.DoActivePower && !_params.DoReactivePower && !_params.DoApparentPower
                && !_params.DoPowerFactor && !_params.DoResistance &&!_params.DoActivePowerHarmonics && !_params.DoReactivePowerHarmonics
                && !_params.DoApparentPowerHarmonics && !_params.DoPowerFactorHarmonics && !_params.DoResistanceHarmonics
                && !_params.DoActivePowerFundamental && !_params.DoReactivePowerFundamental && !_params.DoApparentPowerFundamental
                && !_params.DoPowerFactorFundamental && !_params.DoResistanceFundamental && !_params.DoHarmonicsActivePower
                && !_params.DoHarmonicsReactivePower && !_params.DoHarmonicsApparentPower && !_params.DoHarmonicsPowerFactor
                && !_params.DoImpedanceAngle && !_params.DoImpedanceAmp && !_params.DoAdmittanceAngle
                && !_params.DoAdmittanceAmp && !_params.DoImpedanceRealAndImage &&!_params.DoAdmittanceRealAndImage && !_params.DoPowerFactorTrue) {
                return;
            }

            bool doActivePower, doReactivePower, doApparentPower, doPowerFactor, doPowerFactorTrue, doResistance;

            // The total, fundamental, harmonics-part and per-harmonic requests all need the same
            // pass over the bins, so any one of them turns the pass on.
            doActivePower = _params.DoActivePower || _params.DoActivePowerHarmonics || _params.DoActivePowerFundamental || _params.DoHarmonicsActivePower;
            doReactivePower = _params.DoReactivePower || _params.DoReactivePowerHarmonics || _params.DoReactivePowerFundamental || _params.DoHarmonicsReactivePower;
            doApparentPower = _params.DoApparentPower || _params.DoApparentPowerHarmonics || _params.DoApparentPowerFundamental || _params.DoHarmonicsApparentPower;
            doPowerFactor = _params.DoPowerFactor || _params.DoPowerFactorHarmonics || _params.DoPowerFactorFundamental || _params.DoHarmonicsPowerFactor;
            doPowerFactorTrue = _params.DoPowerFactorTrue;
            // Resistance needs active power, added below. Per-harmonic resistance has no flag
            // here.
            doResistance = _params.DoResistance || _params.DoResistanceHarmonics || _params.DoResistanceFundamental;

            // Parallel real and imaginary arrays. For position i, the values sit at
            // voltageReal[_activeHarmonicListVoltage[i]], and the current values are reached the
            // same way through the current list.
            double[] voltageReal = _voltageCycle.Real;
            double[] voltageImag = _voltageCycle.Image;
            double[] currentReal = _currentCycle.Real;
            double[] currentImag = _currentCycle.Image;

            int harmonicCount = _harmonicList.Length;
           
            // S needs P and Q, so asking for apparent power forces both. Per-harmonic S also
            // forces the per-harmonic P and Q arrays, and those assignments write into the shared
            // parameter object.
            if (doApparentPower) {
                doActivePower = true;
                doReactivePower = true;

                if (_params.DoHarmonicsApparentPower) {
                    _params.DoHarmonicsActivePower = true;
                    _params.DoHarmonicsReactivePower = true;
                }
            }

            // Both power-factor variants need S, P and Q. Per-harmonic PF forces every
            // per-harmonic array it reads.
            if (doPowerFactor || doPowerFactorTrue) {
                doApparentPower = true;
                doActivePower = true;
                doReactivePower = true;

                if (_params.DoHarmonicsPowerFactor) {
                    _params.DoHarmonicsActivePower = true;
                    _params.DoHarmonicsReactivePower = true;
                    _params.DoHarmonicsApparentPower = true;
                }
            }

            // Resistance divides by active power.
            if (doResistance) {
                doActivePower = true;
            }

            //Some default values are assigned prior to the calcluation of the powers.
            if (_params.DoHarmonicsActivePower && !this._isActivePowerValid)
                this._harmonicsActivePowerValue = new double[this._harmonicList.Length];

            if (_params.DoHarmonicsReactivePower && !this._isReactivePowerValid)
                this._harmonicsReactivePowerValue = new double[this._harmonicList.Length];

            if (_params.DoHarmonicsApparentPower && !this._isApparentPowerValid)
                this._harmonicsApparentPowerValue = new double[this._harmonicList.Length];

            // The power arrays start at zero, while the power-factor array starts as NaN, so
            // positions never computed read as NaN. Allocation is skipped when the quantity is
            // already valid, which keeps earlier results.
            if (_params.DoHarmonicsPowerFactor && !this._isPowerFactorValid)
                this._harmonicsPowerFactorValue = Enumerable.Repeat(Double.NaN, this._harmonicList.Length).ToArray();


            // Combined pass: when both P and Q are needed, one walk over the bins yields both.
            // This block does not consult IncludeDCInRMS; only the active-only branch below does.
            if (doActivePower && !this._isActivePowerValid) {
                if (doReactivePower && !this._isReactivePowerValid) {
                    // The DC bin's imaginary parts are forced to zero, so its Q is always 0 and
                    // its P is the real product. Both are halved, unlike the AC bins. Example: DC
                    // voltage 10 and current 2 give P = 20 / 2 = 10.
                    if (_indexOfDC != -1) {
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfDC]];
                        double voltageImag1 = 0.0;
                        double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfDC]];
                        double currentImag1 = 0.0;

                        // P = Re(V·conj(I)) and Q = Im(V·conj(I)). Example: V = 100+0j and I =
                        // 3-4j give P = 300 and Q = 400, positive for a current that lags the
                        // voltage.
                        double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                        double reactivePower = -currentImag1 * voltageReal1 + currentReal1 * voltageImag1;
                        activePower /= 2.0;
                        reactivePower /= 2.0;

                        this._activePowerValue += activePower;
                        this._reactivePowerValue += reactivePower;

                        if (_params.DoHarmonicsActivePower) {
                            double actvivePowerResult = activePower;
                            this._harmonicsActivePowerValue[_indexOfDC] = actvivePowerResult;
                        }

                        if (_params.DoHarmonicsReactivePower) {
                            double reactvivePowerResult = reactivePower;
                            this._harmonicsReactivePowerValue[_indexOfDC] = reactvivePowerResult;
                        }
                    }

                    if (_indexOfFirstHarmonic != -1) {
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                        double voltageImag1 = voltageImag[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                        double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];
                        double currentImag1 = currentImag[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];

                        double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                        double reactivePower = -currentImag1 * voltageReal1 + currentReal1 * voltageImag1;

                        this._activePowerValue += activePower;
                        this._reactivePowerValue += reactivePower;

                        // Assigned, not added, since only one bin is the fundamental.
                        this._activePowerFundamentalValue = activePower;
                        this._reactivePowerFundamentalValue = reactivePower;

                        if (_params.DoHarmonicsActivePower) {
                            double actvivePowerResult = activePower;
                            this._harmonicsActivePowerValue[_indexOfFirstHarmonic] = actvivePowerResult;
                        }

                        if (_params.DoHarmonicsReactivePower) {
                            double reactvivePowerResult = reactivePower;
                            this._harmonicsReactivePowerValue[_indexOfFirstHarmonic] = reactvivePowerResult;
                        }
                    }

                    if (_indexOfFirstHarmonicGreaterThanOne != -1) {
                        // Positions before _indexOfFirstHarmonicGreaterThanOne are not visited
                        // here, and every position from it to the end counts as a higher harmonic.
                        // DC and fundamental are therefore expected to lie before that position.
                        for (int i = _indexOfFirstHarmonicGreaterThanOne; i < harmonicCount; ++i) {
                            double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[i]];
                            double voltageImag1 = voltageImag[this._activeHarmonicListVoltage[i]];
                            double currentReal1 = currentReal[this._activeHarmonicListCurrent[i]];
                            double currentImag1 = currentImag[this._activeHarmonicListCurrent[i]];

                            double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                            double reactivePower = -currentImag1 * voltageReal1 + currentReal1 * voltageImag1;

                            _activePowerValue += activePower;
                            _reactivePowerValue += reactivePower;

                            _reactivePowerHarmonicsValue += reactivePower;

                            if (_params.DoHarmonicsActivePower) {
                                double actvivePowerResult = activePower;
                                _harmonicsActivePowerValue[i] = actvivePowerResult;
                            }

                            if (_params.DoHarmonicsReactivePower) {
                                double reactvivePowerResult = reactivePower;
                                this._harmonicsReactivePowerValue[i] = reactvivePowerResult;
                            }
                        }
                    }

                    // Harmonics parts are total minus fundamental. Example: DC 10, fundamental 950
                    // and higher harmonics 40 give a total of 1000 and a harmonics part of 50.
                    this._activePowerHarmonicsValue = this._activePowerValue - this._activePowerFundamentalValue;
                    this._reactivePowerHarmonicsValue = this._reactivePowerValue - this._reactivePowerFundamentalValue;

                    // Both flags are set together, which makes the separate active-only and
                    // reactive-only blocks below skip.
                    this._isActivePowerValid = true;
                    this._isReactivePowerValid = true;
                }
            }

            // Active-only pass, reached when reactive power is not needed or was already valid.
            if (doActivePower && !this._isActivePowerValid) {
                // With IncludeDCInRMS, only the halved DC term is summed. The fundamental, the
                // harmonics part and the per-harmonic active values are not computed and keep
                // their previous values.
                if (_params.IncludeDCInRMS) {
                    //Calculate active power for DC.
                    if (_indexOfDC != -1) {
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfDC]];
                        double activePower = currentReal[this._activeHarmonicListCurrent[_indexOfDC]] * voltageReal1;
                        activePower /= 2.0;
                        this._activePowerValue += activePower;
                    }
                } else {
                    // Same per-bin steps as the combined pass, without the reactive part.
                    if (_indexOfDC != -1) {
                        //Caculate active power for DC.
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfDC]];
                        double voltageImag1 = 0.0;
                        double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfDC]];
                        double currentImag1 = 0.0;

                        double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                        activePower /= 2.0;
                        this._activePowerValue += activePower;

                        if (_params.DoHarmonicsActivePower) {
                            double activePowerResult = activePower;
                            this._harmonicsActivePowerValue[_indexOfDC] = activePowerResult;
                        }
                    }

                    if (_indexOfFirstHarmonic != -1) {
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                        double voltageImag1 = voltageImag[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                        double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];
                        double currentImag1 = currentImag[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];

                        double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                        this._activePowerValue += activePower;
                        this._activePowerFundamentalValue = activePower;

                        if (_params.DoHarmonicsActivePower) {
                            double actvivePowerResult = activePower;
                            this._harmonicsActivePowerValue[_indexOfFirstHarmonic] = actvivePowerResult;
                        }
                    }

                    if (_indexOfFirstHarmonicGreaterThanOne != -1) {
                        for (int i = _indexOfFirstHarmonicGreaterThanOne; i < harmonicCount; ++i) {
                            double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[i]];
                            double voltageImag1 = voltageImag[this._activeHarmonicListVoltage[i]];
                            double currentReal1 = currentReal[this._activeHarmonicListCurrent[i]];
                            double currentImag1 = currentImag[this._activeHarmonicListCurrent[i]];

                            double activePower = currentReal1 * voltageReal1 + currentImag1 * voltageImag1;
                            this._activePowerValue += activePower;

                            if (_params.DoHarmonicsActivePower) {
                                double actvivePowerResult = activePower;
                                this._harmonicsActivePowerValue[i] = actvivePowerResult;
                            }
                        }
                    }

                    this._activePowerHarmonicsValue = this._activePowerValue - this._activePowerFundamentalValue;
                }
                // Marked valid in both branches, so the IncludeDCInRMS result is not recomputed
                // later without that option.
                this._isActivePowerValid = true;
            }


            // Reactive-only pass, used when active power is not requested or was already valid.
            // The combined block handles the case where both are needed.
            if (doReactivePower && !this._isReactivePowerValid) {
                // DC reactive power always comes out as 0, because with both imaginary parts at
                // zero the formula gives -0·V + I·0.
                if (_indexOfDC != -1) {
                    double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfDC]];
                    double voltageImag1 = 0.0;
                    double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfDC]];
                    double currentImag1 = 0.0;

                    double reactivePower = -currentImag1 * voltageReal1 + currentReal1 * voltageImag1;
                    reactivePower /= 2.0;
                    this._reactivePowerValue += reactivePower;

                    if (_params.DoHarmonicsReactivePower) {
                        double reactvivePowerResult = reactivePower;
                        this._harmonicsReactivePowerValue[_indexOfDC] = reactvivePowerResult;
                    }
                }

                if (_indexOfFirstHarmonic != -1) {
                    double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                    double voltageImag1 = voltageImag[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]];
                    double currentReal1 = currentReal[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];
                    double currentImag1 = currentImag[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]];

                    double reactivePower = -currentImag1 * voltageReal1 + currentReal1 * voltageImag1;
                    this._reactivePowerValue += reactivePower;
                    this._reactivePowerFundamentalValue = reactivePower;

                    if (_params.DoHarmonicsReactivePower) {
                        double reactvivePowerResult = reactivePower;
                        this._harmonicsReactivePowerValue[_indexOfFirstHarmonic] = reactvivePowerResult;
                    }
                }

                if (_indexOfFirstHarmonicGreaterThanOne != -1) {
                    for (int i = _indexOfFirstHarmonicGreaterThanOne; i < harmonicCount; ++i) {
                        double voltageReal1 = voltageReal[this._activeHarmonicListVoltage[i]];
                        double voltageImg1 = voltageImag[this._activeHarmonicListVoltage[i]];
                        double currentReal1 = currentReal[this._activeHarmonicListCurrent[i]];
                        double currentImg1 = currentImag[this._activeHarmonicListCurrent[i]];

                        double reactivePower = -currentImg1 * voltageReal1 + currentReal1 * voltageImg1;
                        this._reactivePowerValue += reactivePower;

                        if (_params.DoHarmonicsReactivePower) {
                            double reactvivePowerResult = reactivePower;
                            this._harmonicsReactivePowerValue[i] = reactvivePowerResult;
                        }
                    }
                }

                // Harmonics part of Q as total minus fundamental, which matches the active-power
                // rule.
                this._reactivePowerHarmonicsValue = this._reactivePowerValue - this._reactivePowerFundamentalValue;

                this._isReactivePowerValid = true;
            }


            if (doApparentPower && !this._isApparentPowerValid) {
                // With IncludeDCInRMS, S is set equal to total P. The fundamental, harmonics-part
                // and per-harmonic apparent values are left untouched, so they keep their previous
                // values, zero on a first run.
                if (_params.IncludeDCInRMS) {
                    //In case in DC, the Q,S,H is always 0.
                    this._apparentPowerValue = this._activePowerValue;
                } else {
                    // S = sqrt(P² + Q²) for each of the total, the fundamental and the harmonics
                    // part. Example: P = 300 and Q = 400 give S = 500. The total uses the summed P
                    // and Q, not a sum of per-bin S.
                    this._apparentPowerValue = Math.Sqrt(this._activePowerValue * this._activePowerValue + this._reactivePowerValue * this._reactivePowerValue);
                    this._apparentPowerFundamentalValue = Math.Sqrt(this._activePowerFundamentalValue * this._activePowerFundamentalValue + this._reactivePowerFundamentalValue * this._reactivePowerFundamentalValue);
                    this._apparentPowerHarmonicsValue = Math.Sqrt(this._activePowerHarmonicsValue * this._activePowerHarmonicsValue + this._reactivePowerHarmonicsValue * this._reactivePowerHarmonicsValue);

                    // Reads the per-harmonic P and Q arrays, which the dependency step above
                    // guaranteed are requested whenever this flag is set.
                    if (_params.DoHarmonicsApparentPower) {
                        //Caculate the apparent power harmonics for DC.
                        if (_indexOfDC != -1) {
                            double activePower = this._harmonicsActivePowerValue[_indexOfDC];
                            double reactivePower = this._harmonicsReactivePowerValue[_indexOfDC];
                            double apparentPower = Math.Sqrt(activePower * activePower + reactivePower * reactivePower);
                            this._harmonicsApparentPowerValue[_indexOfDC] = apparentPower;
                        }

                        //Caculate the apparent power harmonics for fundamental.
                        if (_indexOfFirstHarmonic != -1) {
                            double activePower = this._harmonicsActivePowerValue[_indexOfFirstHarmonic];
                            double reactivePower = this._harmonicsReactivePowerValue[_indexOfFirstHarmonic];
                            double apparentPower = Math.Sqrt(activePower * activePower + reactivePower * reactivePower);
                            this._harmonicsApparentPowerValue[_indexOfFirstHarmonic] = apparentPower;
                        }

                        //Caculate the apparent power harmonics.
                        if (_indexOfFirstHarmonicGreaterThanOne != -1) {
                            for (int i = _indexOfFirstHarmonicGreaterThanOne; i < harmonicCount; ++i) {
                                double activePower = this._harmonicsActivePowerValue[i];
                                double reactivePower = this._harmonicsReactivePowerValue[i];
                                double harmonicsApparentPower = Math.Sqrt(activePower * activePower + reactivePower * reactivePower);
                                this._harmonicsApparentPowerValue[i] = harmonicsApparentPower;
                            }
                        }
                    }
                }

                this._isApparentPowerValid = true;
            }



            // Total, fundamental and harmonics figures all use CalculatePowerFactorValue on their
            // own P, Q and S.
            if (doPowerFactor && !this._isPowerFactorValid) {
                //Calculate PF
               
                    this._powerFactorValue = CalculatePowerFactorValue(this._activePowerValue, this._reactivePowerValue, this._apparentPowerValue);

                // With IncludeDCInRMS the fundamental and harmonics S were never set, so they are
                // still zero on a first run, and these two figures come out NaN.
                this._powerFactorFundamentalValue = CalculatePowerFactorValue(this._activePowerFundamentalValue, this._reactivePowerFundamentalValue, this._apparentPowerFundamentalValue);
                    this._powerFactorHarmonicsValue = CalculatePowerFactorValue(this._activePowerHarmonicsValue, this._reactivePowerHarmonicsValue, this._apparentPowerHarmonicsValue);

                // Covers every position, DC included. For DC, Q is 0, so the sign factor there is
                // +1.
                if (this._harmonicsApparentPowerValue != null && _params.DoHarmonicsPowerFactor) {
                    for (int i = 0; i < this._harmonicList.Length; ++i) {
                        this._harmonicsPowerFactorValue[i] = CalculatePowerFactorValue(this._harmonicsActivePowerValue[i], this._harmonicsReactivePowerValue[i], this._harmonicsApparentPowerValue[i]);
                    }
                }



                this._isPowerFactorValid = true;
            }

            if (doPowerFactorTrue && !this._isPowerFactorTrueValid) {
                // The current channel computes THD on demand here. THDValue is divided by 100, so
                // it is treated as a percentage.
                this._currentSignal.CalculateTHD();
                    double thdValue = this._currentSignal.THDValue / 100.0;
                    // Fundamental ratio P1/S1. If S1 is zero, the double division gives infinity
                    // or NaN instead of throwing.
                    double pfv = this._activePowerFundamentalValue / this._apparentPowerFundamentalValue;
                    // The sign comes from the total reactive power, not the fundamental one. A
                    // zero or NaN Q counts as +1.
                    double factor = !double.IsNaN(this._reactivePowerValue) && this._reactivePowerValue != 0 ? Math.Sign(this._reactivePowerValue) : 1;
                    // Distortion term sqrt(1 + THD²). Example: P1 = 480, S1 = 500 and THD 30% give
                    // 0.96 / 1.0440 = 0.9195. With positive Q the result is 0.9195 - 1 = -0.0805.
                    double pCoeff = Math.Sqrt(1 + thdValue * thdValue);
                if (pCoeff == 0) {
                    this._powerFactorTrueValue = 0;
                } else {
                    this._powerFactorTrueValue = (pfv / pCoeff - 1) * factor;
                }


                this._isPowerFactorTrueValid = true;
            }

            //Calculate Resistance
            if (doResistance && !this._isResistanceValid) {
                // With IncludeDCInRMS, only total resistance is set, from the DC voltage bin, and
                // it keeps its previous value when there is no DC bin. Example: DC bin 10 and
                // active power 20 give |100 / 20| = 5.
                if (_params.IncludeDCInRMS) {
                    //Invalid the harmonics and fundamental one, and only get the DC one.
                    if (_indexOfDC != -1) {
                        if (this._activePowerValue != 0.0) {
                            double rms = voltageReal[this._activeHarmonicListVoltage[_indexOfDC]];
                            this._resistanceValue = Math.Abs(rms * rms / this._activePowerValue);

                            
                        } else
                            this._resistanceValue = Double.NaN;
                    }
                } else {
                    // Asks the voltage channel for its RMS values before the three reads below.
                    // Total, non-fundamental and fundamental RMS all come from this channel.
                    this._voltageSignal.CalculateRMS(true);

                    // R = |Vrms² / P|, NaN when P is exactly zero. Example: Vrms 230 and P 1000
                    // give 52.9 ohms. Abs keeps the result positive when P is negative.
                    if (this._activePowerValue != 0.0) {
                        double rms = this._voltageSignal.RMSValue;
                        this._resistanceValue = Math.Abs(rms * rms / this._activePowerValue);
                    } else
                        this._resistanceValue = Double.NaN;

                    // Pairs the non-fundamental voltage RMS with the harmonics active power. The
                    // DC term is included in that power here.
                    if (this._activePowerHarmonicsValue != 0.0) {
                        double rms = this._voltageSignal.RMSNonFundamentalValue;
                        this._resistanceHarmonicsValue = Math.Abs(rms * rms / this._activePowerHarmonicsValue);
                    } else
                        this._resistanceHarmonicsValue = Double.NaN;

                    // Pairs the fundamental voltage RMS with the fundamental active power.
                    if (this._activePowerFundamentalValue != 0.0) {
                        double rms = this._voltageSignal.RMSFundamentalValue;
                        this._resistanceFundamentalValue = Math.Abs(rms * rms / this._activePowerFundamentalValue);
                    } else
                        this._resistanceFundamentalValue = Double.NaN;
                }

                this._isResistanceValid = true;
            }


            // Impedance uses only the fundamental phasors and does not depend on the power steps
            // above.
            if (_params.DoImpedanceAngle || _params.DoImpedanceAmp || _params.DoImpedanceRealAndImage) {

                if (!this._isImpedanceValid) {
                   
                    if (_indexOfFirstHarmonic != -1) {
                        Complex voltage = new Complex(voltageReal[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]],
                                voltageImag[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]]);

                        Complex current = new Complex(currentReal[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]],
                                currentImag[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]]);

                        // Z = V1 / I1. Example: V = 100+0j and I = 3-4j give Z = 12+16j, with
                        // magnitude 20 and phase about 0.927 rad.
                        Complex impedance = voltage / current;
                        // The magnitude is written whenever any impedance output is requested.
                        ImpedanceAmpValue = impedance.Magnitude;

                        if (_params.DoImpedanceAngle) {

                            // Complex.Phase is in radians, from -π to π.
                            ImpedanceAngValue = impedance.Phase;


                        } else
                            ImpedanceAngValue = Double.NaN;

                        // Real and imaginary parts are written only when asked for; otherwise they
                        // keep their previous values.
                        if (_params.DoImpedanceRealAndImage) {
                            ImpedanceRealValue = impedance.Real;
                            ImpedanceImaginaryValue = impedance.Imaginary;
                        }
                    } else {
                        // Without a fundamental, only the requested impedance outputs become NaN.
                        ImpedanceAmpValue = Double.NaN;
                        if (_params.DoImpedanceAngle) {
                            ImpedanceAngValue = Double.NaN;
                        }
                        if (_params.DoImpedanceRealAndImage) {
                            ImpedanceRealValue = Double.NaN;
                            ImpedanceImaginaryValue = Double.NaN;
                        }
                    }

                    this._isImpedanceValid = true;
                }
            }

            if (_params.DoAdmittanceAmp || _params.DoAdmittanceAngle || _params.DoAdmittanceRealAndImage) {
                if (!this._isAdmittanceValid) {
                    if (_indexOfFirstHarmonic != -1) {
                        Complex voltage = new Complex(voltageReal[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]],
                                voltageImag[this._activeHarmonicListVoltage[_indexOfFirstHarmonic]]);

                        Complex current = new Complex(currentReal[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]],
                                currentImag[this._activeHarmonicListCurrent[_indexOfFirstHarmonic]]);

                        // Y = I1 / V1, the reciprocal of the impedance. With the same V and I, Y =
                        // 0.03-0.04j, with magnitude 0.05.
                        Complex admittance = current / voltage;
                        AdmittanceAmpValue = admittance.Magnitude;

                        if (_params.DoAdmittanceAngle) {
                            AdmittanceAngValue = admittance.Phase;
                        } else
                            AdmittanceAngValue = Double.NaN;


                        if (_params.DoAdmittanceRealAndImage) {
                            AdmittanceRealValue = admittance.Real;
                            AdmittanceImaginaryValue = admittance.Imaginary;
                        }
                    } else {
                        // Without a fundamental, all four admittance outputs become NaN whatever
                        // was requested. The impedance branch, by contrast, overwrites only the
                        // requested ones.
                        AdmittanceAmpValue = Double.NaN;
                        AdmittanceAngValue = Double.NaN;
                        AdmittanceRealValue = Double.NaN;
                        AdmittanceImaginaryValue = Double.NaN;

                    }

                    this._isAdmittanceValid = true;
                }
            }
        }

        /// <summary>
        /// Re(V·conj(I)), the same product the inline passes compute for active power.
        /// </summary>
        private static double CalculateActivePowerValue(double vReal, double vImg, double iReal, double iImg) {
            return vReal * iReal + vImg * iImg;
        }

        /// <summary>
        /// Im(V·conj(I)), the same expression the inline passes use for reactive power.
        /// </summary>
        private static double CalculateReactivePowerValue(double vReal, double vImg, double iReal, double iImg) {
            return -iImg * vReal + iReal * vImg;
        }

        /// <summary>
        /// Magnitude of the (P, Q) pair, as used for each apparent-power value.
        /// </summary>
        private static double CalculateApparentPowerValue(double activePower, double reactivePower) {
            return Math.Sqrt(activePower * activePower + reactivePower * reactivePower);
        }

        /// <summary>
        /// Returns P/S - 1 multiplied by the sign of Q, so P equal to S gives 0. The result spans
        /// -2 to 2 when |P| ≤ S. Examples: P 300, Q 400, S 500 give -0.4, and the same values with
        /// Q -400 give 0.4. S of zero gives NaN, and a Q of zero or NaN uses factor 1.
        /// </summary>
        public static double CalculatePowerFactorValue(double activePowerValue, double reactivePower, double apparentPowerValue) {
            double factor = !double.IsNaN(reactivePower) && reactivePower != 0 ? Math.Sign(reactivePower) : 1;
            if (apparentPowerValue != 0d)
                return (activePowerValue / apparentPowerValue - 1d) * factor;
            return Double.NaN;
        }

        /// <summary>
        /// Any call throws NotSupportedException.
        /// </summary>
        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
