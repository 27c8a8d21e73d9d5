/*
 * Combines three per-phase SignalCyclePower objects into three-phase totals of active, reactive
 * and apparent power, their fundamental and harmonic parts, and derived power factors. The caller
 * passes CalculateParameters to CheckParameters, which stores them and switches on the needed
 * quantities in each phase. Calculate then runs CalculatePower once under a lock. CalculatePower
 * triggers each phase's own Calculate and sums the phase results into cached fields, each group
 * guarded by its own valid flag. The value properties only return those cached fields, and
 * FreeUnnededData drops the phase references once the results have been read.
 */
using System;
using System.Threading;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals
{
    /// <summary>
    /// Three-phase power formed by summing the per-phase SignalCyclePower results. Each quantity is
    /// computed once and then cached behind its valid flag.
    /// </summary>
    public class SignalCyclePowerTriple : ICycleSignal, ICyclePower
    {
        /// <summary>
        /// The phases whose results are summed. The three-argument constructor sets them; they are
        /// null in the placeholder and after FreeUnnededData.
        /// </summary>
        SignalCyclePower _p1;
        SignalCyclePower _p2;
        SignalCyclePower _p3;
        /// <summary>
        /// Stored by CheckParameters and null until then, in which case Calculate sets its done
        /// flag without computing anything.
        /// </summary>
        CalculateParameters _params;

        /// <summary>
        /// Serialises the single run of CalculatePower inside Calculate.
        /// </summary>
        protected object _claculationLock;
        /// <summary>
        /// Becomes true only after CalculatePower has returned, or has been skipped for null
        /// parameters; from then on Calculate does no work.
        /// </summary>
        protected bool _isExecutingCalculation;
        /// <summary>
        /// Three-phase totals; each stays zero until CalculatePower sets the matching valid flag.
        /// </summary>
        protected double _activePowerValue;
        protected double _reactivePowerValue;
        protected double _apparentPowerValue;
        protected double _powerFactorValue;
        protected double _powerFactorTrueValue;

        /// <summary>
        /// Harmonic parts: active and reactive are total minus fundamental, apparent is summed from
        /// the phases, and the power factor is derived from these three.
        /// </summary>
        protected double _activePowerHarmonicsValue;
        protected double _reactivePowerHarmonicsValue;
        protected double _apparentPowerHarmonicsValue;
        protected double _powerFactorHarmonicsValue;

        /// <summary>
        /// Sums of the phases' fundamental values, filled in the same block as the matching total.
        /// </summary>
        protected double _activePowerFundamentalValue;
        protected double _reactivePowerFundamentalValue;
        protected double _apparentPowerFundamentalValue;
        protected double _powerFactorFundamentalValue;

        /// <summary>
        /// Once a flag is true, the matching block in CalculatePower is skipped and the cached
        /// values are kept.
        /// </summary>
        protected bool _isActivePowerValid;
        protected bool _isReactivePowerValid;
        protected bool _isApparentPowerValid;
        protected bool _isPowerFactorValid;
        protected bool _isPowerFactorTrueValid;

        /// <summary>
        /// False only in the placeholder, where CheckParameters, Calculate and CalculatePower all
        /// return at once.
        /// </summary>
        protected bool _doCalculations;


        /// <summary>
        /// Starts with zero values and false flags, so the first CalculatePower fills every
        /// requested group.
        /// </summary>
        public SignalCyclePowerTriple(SignalCyclePower p1, SignalCyclePower p2, SignalCyclePower p3)
        {
            _p1 = p1;
            _p2 = p2;
            _p3 = p3;

            _activePowerValue = 0;
            _reactivePowerValue = 0;
            _apparentPowerValue = 0;
            _powerFactorValue = 0;

            _activePowerHarmonicsValue = 0;
            _reactivePowerHarmonicsValue = 0;
            _apparentPowerHarmonicsValue = 0;
            _powerFactorHarmonicsValue = 0;

            _activePowerFundamentalValue = 0;
            _reactivePowerFundamentalValue = 0;
            _apparentPowerFundamentalValue = 0;
            _powerFactorFundamentalValue = 0;

            _isActivePowerValid = false;
            _isReactivePowerValid = false;
            _isApparentPowerValid = false;
            _isPowerFactorValid = false;
            _isPowerFactorTrueValid = false;
         
            _claculationLock = new object();
            _isExecutingCalculation = false;

            _doCalculations = true;
        }

        /// <summary>
        /// Builds an inert placeholder. All values are zero and marked valid, and calculation is
        /// disabled, so CheckParameters and Calculate do nothing and the null phases are never
        /// touched.
        /// </summary>
        public SignalCyclePowerTriple()
        {
            _activePowerValue = 0;
            _reactivePowerValue = 0;
            _apparentPowerValue = 0;
            _powerFactorValue = 0;

            _activePowerHarmonicsValue = 0;
            _reactivePowerHarmonicsValue = 0;
            _apparentPowerHarmonicsValue = 0;
            _powerFactorHarmonicsValue = 0;

            _activePowerFundamentalValue = 0;
            _reactivePowerFundamentalValue = 0;
            _apparentPowerFundamentalValue = 0;
            _powerFactorFundamentalValue = 0;

            _isActivePowerValid = true;
            _isReactivePowerValid = true;
            _isApparentPowerValid = true;
            _isPowerFactorValid = true;
            _isPowerFactorTrueValid = true;

            _claculationLock = new object();
            _isExecutingCalculation = false;

            _doCalculations = false;
        }

        /// <summary>
        /// Does nothing, so the start and end times play no part in the totals.
        /// </summary>
        public void InitTimes(long startTime, long endTime)
        {
            
        }

        /// <summary>
        /// A total needs its per-phase values, so any of the plain, harmonic or fundamental
        /// requests enables that quantity on all three phases. The derived quantities further down
        /// are computed from these phase values.
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            if (!_doCalculations)
            {
                return;
            }
            // Calculate and CalculatePower read this reference later, so no result is produced
            // unless this runs first.
            _params = parameters;

            // Flags are only switched on. A later call with fewer requests does not clear phase
            // flags set by an earlier one.
            if (_params.DoActivePower || _params.DoActivePowerHarmonics || _params.DoActivePowerFundamental)
            {
                _p1.DoActivePower = true;
                _p2.DoActivePower = true;
                _p3.DoActivePower = true;
            }

            if (_params.DoReactivePower || _params.DoReactivePowerHarmonics || _params.DoReactivePowerFundamental)
            {
                _p1.DoReactivePower = true;
                _p2.DoReactivePower = true;
                _p3.DoReactivePower = true;
            }

            if (_params.DoApparentPower || _params.DoApparentPowerHarmonics || _params.DoApparentPowerFundamental)
            {
                _p1.DoApparentPower = true;
                _p2.DoApparentPower = true;
                _p3.DoApparentPower = true;
            }

            if (_params.DoPowerFactor || _params.DoPowerFactorHarmonics ||
                _params.DoPowerFactorFundamental )
            {
                _p1.DoPowerFactor = true;
                _p2.DoPowerFactor = true;
                _p3.DoPowerFactor = true;
            }

            if (_params.DoPowerFactorTrue )
            {
                _p1.DoPowerFactorTrue = true;
                _p2.DoPowerFactorTrue = true;
                _p3.DoPowerFactorTrue = true;
            }



        }



        /// <summary>
        /// Runs at most once per instance, using double-checked locking. The barrier makes the
        /// results visible before the flag that lets later callers skip the lock. When the
        /// parameters are null nothing is computed, yet the flag is still set, so a later call will
        /// not compute either.
        /// </summary>
        public void Calculate()
        {
            if (!_doCalculations)
            {
                return;
            }
            // The unlocked check lets every call after the first return without taking the lock.
            if (!_isExecutingCalculation)
            {
                lock (_claculationLock)
                {
                    // Checked again under the lock because another thread may have finished the
                    // run while this one waited.
                    if (!_isExecutingCalculation)
                    {
                        if (_params != null)
                        {
                            CalculatePower();
                        }
                        Thread.MemoryBarrier();
                        _isExecutingCalculation = true;
                    }
                }
            }
        }

       /// <summary>
       /// Public, so a direct call bypasses the lock and the once-only flag; only the per-group
       /// valid flags prevent recomputation. It reads _params without a null check, so parameters
       /// must already be stored.
       /// </summary>
       public void CalculatePower()
        {
            if (!_doCalculations)
            {
                return;
            }
            // A group counts as needed when its plain, harmonic or fundamental form is requested,
            // the same grouping CheckParameters uses.
            bool doActivePower = _params.DoActivePower || _params.DoActivePowerHarmonics || _params.DoActivePowerFundamental;
            bool doReactivePower = _params.DoReactivePower || _params.DoReactivePowerHarmonics || _params.DoReactivePowerFundamental;
            bool doApparentPower = _params.DoApparentPower || _params.DoApparentPowerHarmonics || _params.DoApparentPowerFundamental;
            bool doPowerFactor = _params.DoPowerFactor || _params.DoPowerFactorHarmonics ||
                                 _params.DoPowerFactorFundamental ;
            bool doPowerFactorTrue = _params.DoPowerFactorTrue;


            // With nothing requested it returns before the phases are calculated.
            if (!doActivePower && !doReactivePower && !doApparentPower && !doPowerFactor && !doPowerFactorTrue)
            {
                return;
            }


            // Each phase computes its own quantities first, because the sums below read its result
            // properties.
            _p1.Calculate();
            _p2.Calculate();
            _p3.Calculate();

            // Power factors are built from active, reactive and apparent totals, so requesting
            // either one forces all three.
            if (doPowerFactor || doPowerFactorTrue)
            {
                // doPowerFactor is also set, so a request for only the true power factor fills the
                // plain, fundamental and harmonic power factors as well.
                doActivePower = doReactivePower = doApparentPower = true;
                doPowerFactor = true;
            } 
    
            
            // Skipped when already valid, so a repeated call keeps the earlier sums even if the
            // phases have changed since.
            if (doActivePower &&  !_isActivePowerValid)
            {
                // For example, phases of 300, 350 and 350 give 1000.
                _activePowerValue = _p1.ActivePowerValue + _p2.ActivePowerValue + _p3.ActivePowerValue;
                _activePowerFundamentalValue = _p1.ActivePowerFundamentalValue + _p2.ActivePowerFundamentalValue +
                                               _p3.ActivePowerFundamentalValue;
                // The harmonic active power is the remainder after the fundamental. For example,
                // 1000 − 950 gives 50.
                _activePowerHarmonicsValue = _activePowerValue - _activePowerFundamentalValue;
                _isActivePowerValid = true;

            }


            if (doReactivePower && !_isReactivePowerValid)
            {
                _reactivePowerValue = _p1.ReactivePowerValue + _p2.ReactivePowerValue + _p3.ReactivePowerValue;
                _reactivePowerFundamentalValue = _p1.ReactivePowerFundamentalValue + _p2.ReactivePowerFundamentalValue +
                                                 _p3.ReactivePowerFundamentalValue;
                // Uses the same remainder rule as active power, for example 200 − 180 = 20. The
                // result is negative when the fundamental sum exceeds the total.
                _reactivePowerHarmonicsValue = _reactivePowerValue - _reactivePowerFundamentalValue;
                _isReactivePowerValid = true;
            }


            if (doApparentPower && !_isApparentPowerValid)
            {
                _apparentPowerValue = _p1.ApparentPowerValue + _p2.ApparentPowerValue + _p3.ApparentPowerValue;
                _apparentPowerFundamentalValue = _p1.ApparentPowerFundamentalValue +
                                                 _p2.ApparentPowerFundamentalValue + _p3.ApparentPowerFundamentalValue;

                // Unlike active and reactive power, the harmonic apparent power is summed from the
                // phases rather than taken as total minus fundamental.
                _apparentPowerHarmonicsValue = _p1.ApparentPowerHarmonicsValue + _p2.ApparentPowerHarmonicsValue +
                                               _p3.ApparentPowerHarmonicsValue;

                _isApparentPowerValid = true;
            }



            // Fills the plain, fundamental and harmonic power factors together. The forcing above
            // ensures the totals they use are already valid.
            if (doPowerFactor && !_isPowerFactorValid)
            {
                // A zero apparent power gives NaN instead of dividing by zero.
                if (_apparentPowerValue != 0)
                {
                    // The sign follows the reactive power, and zero reactive counts as positive.
                    // The value is (P/S − 1)·sign. For example, P=800, S=1000 and Q<0 give (0.8 −
                    // 1)·(−1) = 0.2.
                    double apSign;
                    if (_reactivePowerValue != 0) apSign = Math.Sign(_reactivePowerValue);
                    else apSign = 1;

                    // With Q > 0, P = 900 and S = 1000 give (0.9 − 1)·1 = −0.1, and P equal to S
                    // gives 0.
                    _powerFactorValue = (_activePowerValue/_apparentPowerValue - 1)*apSign;
                }
                else
                {
                    _powerFactorValue = double.NaN;
                }


                // Applies the same rule to the fundamental sums. For example, P1 = 950, S1 = 1000
                // and Q1 = 0 give (0.95 − 1)·1 = −0.05.
                if (_apparentPowerFundamentalValue != 0)
                {
                    double apSign;
                    if (_reactivePowerFundamentalValue != 0) apSign = Math.Sign(_reactivePowerFundamentalValue);
                    else apSign = 1;

                    _powerFactorFundamentalValue = (_activePowerFundamentalValue/_apparentPowerFundamentalValue - 1) * apSign;
                }
                else
                {
                    _powerFactorFundamentalValue = double.NaN;
                }


                // Applies the same formula to the harmonic values. For example, P = 50, S = 100
                // and Q < 0 give (0.5 − 1)·(−1) = 0.5.
                if (_apparentPowerHarmonicsValue != 0)
                {
                    double apSign;
                    if (_reactivePowerHarmonicsValue != 0) apSign = Math.Sign(_reactivePowerHarmonicsValue);
                    else apSign = 1;

                    _powerFactorHarmonicsValue = (_activePowerHarmonicsValue/_apparentPowerHarmonicsValue - 1) * apSign;
                }
                else
                {
                    _powerFactorHarmonicsValue = double.NaN;
                }

 
                // Set even when some results are NaN, so a zero apparent power is not retried on
                // the next call.
                _isPowerFactorValid = true;
            }


            // The RMS currents are combined as the root of the mean of squares over the three
            // phases.
            if (doPowerFactorTrue && !_isPowerFactorTrueValid)
            {
            // For example, phase currents of 3, 4 and 0 give √((9 + 16 + 0)/3) = √(25/3) ≈ 2.89.
            double rmsi = Math.Sqrt((_p1.RMSI*_p1.RMSI + _p2.RMSI*_p2.RMSI + _p3.RMSI*_p3.RMSI)/3);
            double rmsfundamentali = Math.Sqrt((_p1.RMSFundamentalI*_p1.RMSFundamentalI +
                    _p2.RMSFundamentalI*_p2.RMSFundamentalI + _p3.RMSFundamentalI*_p3.RMSFundamentalI)/3);



            // When rmsi is zero this divides by zero. When the fundamental exceeds the total RMS,
            // the square root yields NaN.
            double usrch = Math.Sqrt(rmsi - rmsfundamentali)/rmsi;
            // alpha_Rm is 1 when usrch is 0 and shrinks as usrch grows. For example, rmsi = 4 and
            // rmsfundamentali = 3 give usrch = √1/4 = 0.25 and alpha_Rm = 1/√1.0625 ≈ 0.970.
            double alpha_Rm = 1/Math.Sqrt(1 + usrch*usrch);
            double sign;
            // As for the plain power factor, the sign follows the total reactive power and a zero
            // counts as positive.
            if (_reactivePowerValue != 0) sign = Math.Sign(_reactivePowerValue);
            else sign = 1;

            if (alpha_Rm == 0)
            {
                _powerFactorTrueValue = 0;
            }
            else
            {
                // Uses fundamental powers scaled by the distortion factor. When the fundamental apparent power is zero the
                // result is NaN or infinity. _isPowerFactorTrueValid is never set here, so this
                // block runs again on each CalculatePower call.
                _powerFactorTrueValue = (_activePowerFundamentalValue/_apparentPowerFundamentalValue*alpha_Rm - 1)*sign;
            }

            }

        }

        /// <summary>
        /// Free cleaned data, signals are not used anymore
        /// </summary>
       public void FreeUnnededData()
        {
            // After this, CalculatePower and CheckParameters would dereference null phases. Call
            // it only once all results have been read.
            _p1 = null;
            _p2 = null;
            _p3 = null;
        }

        /// <summary>
        /// False only for the placeholder built by the parameterless constructor.
        /// </summary>
        public bool DoCalculations
        {
            get { return _doCalculations; }
        }

        /// <summary>
        /// Null for the placeholder and after FreeUnnededData.
        /// </summary>
        public SignalCyclePower P1
        {
            get { return _p1; }
        }
        public SignalCyclePower P2
        {
            get { return _p2; }
        }
        public SignalCyclePower P3
        {
            get { return _p3; }
        }

        /// <summary>
        /// The value properties return cached fields without starting a calculation, so they read
        /// zero until Calculate has filled them.
        /// </summary>
        public double ActivePowerValue
        {
            get { return _activePowerValue; }
        }

        /// <summary>
        /// Always zero for the three-phase total, and the same holds for the fundamental and
        /// harmonic variants below.
        /// </summary>
        public double ResistanceValue
        {
            get { return 0; }
        }

        public double ResistanceFundamentalValue
        {
            get { return 0; }
        }

        public double ResistanceHarmonicsValue
        {
            get { return 0; }
        }

        public double ReactivePowerValue
        {
            get { return _reactivePowerValue; }
        }

        public double ApparentPowerValue
        {
            get { return _apparentPowerValue; }
        }

        public double PowerFactorValue
        {
            get { return _powerFactorValue; }
        }

        public double ActivePowerHarmonicsValue
        {
            get { return _activePowerHarmonicsValue; }
        }

        public double ReactivePowerHarmonicsValue
        {
            get { return _reactivePowerHarmonicsValue; }
        }

        public double ApparentPowerHarmonicsValue
        {
            get { return _apparentPowerHarmonicsValue; }
        }

        public double PowerFactorHarmonicsValue
        {
            get { return _powerFactorHarmonicsValue; }
        }

        public double ActivePowerFundamentalValue
        {
            get { return _activePowerFundamentalValue; }
        }

        public double ReactivePowerFundamentalValue
        {
            get { return _reactivePowerFundamentalValue; }
        }

        public double ApparentPowerFundamentalValue
        {
            get { return _apparentPowerFundamentalValue; }
        }

        public double PowerFactorFundamentalValue
        {
            get { return _powerFactorFundamentalValue; }
        }

        /// <summary>
        /// The field is not set by either constructor, so it reads zero until the true power factor
        /// block has run.
        /// </summary>
        public double PowerFactorTrueValue
        {
            get { return _powerFactorTrueValue; }
        }

        public double ImpedanceAmpValue
        {
            get { throw new NotImplementedException(); }
        }

        public double ImpedanceAngValue
        {
            get { throw new NotImplementedException(); }
        }

        public double AdmittanceAmpValue
        {
            get { throw new NotImplementedException(); }
        }

        public double AdmittanceAngValue
        {
            get { throw new NotImplementedException(); }
        }



        public double ImpedanceRealValue
        {
            get { throw new NotImplementedException(); }
        }

        public double ImpedanceImaginaryValue
        {
            get { throw new NotImplementedException(); }
        }

        public double AdmittanceRealValue
        {
            get { throw new NotImplementedException(); }
        }

       public double AdmittanceImaginaryValue
        {
            get { throw new NotImplementedException(); }
        }


        public double SingleHarmonicsActivePowerValue(int HarmonicNumber)
        {
            throw new NotImplementedException();
        }

        public double SingleHarmonicsReactivePowerValue(int HarmonicNumber)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Explicit interface auto-property, reachable only through ICycleSignal; nothing in this
        /// class reads it.
        /// </summary>
        bool ICycleSignal.IsCalcFlicker
        {
            get;
            set;
        }

        public double SingleHarmonicsApparentPowerValue(int harmonicNumber)
        {
            throw new NotImplementedException();
        }

        public double SingleHarmonicsPowerFactorValue(int harmonicNumber)
        {
            throw new NotImplementedException();
        }

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new NotImplementedException();
        }
    }
}
