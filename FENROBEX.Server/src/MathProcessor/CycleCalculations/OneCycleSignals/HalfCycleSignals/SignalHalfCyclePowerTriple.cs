/*
 * Combines three SignalHalfCyclePower objects into totals by adding their active, reactive and
 * apparent power arrays element by element, for the total, fundamental and harmonics variants, and
 * computes power factor per element from those sums. CheckParameters must come first: it stores
 * the parameters, passes them to all three signals and sets which groups to compute. Calculate
 * then fills the properties once, and later calls do nothing until ResetClaculationsOfFollowSignal
 * restores the flags from the stored parameters and clears _isCalculating. SetNextSignal loads the
 * next half-cycle data into the three held signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals
{
    public class SignalHalfCyclePowerTriple: ICycleSignal
    {
        /// <summary>
        /// The three signals summed by CalculatePower, fixed at construction.
        /// </summary>
        private readonly SignalHalfCyclePower _firstPowerSignal;
        private readonly SignalHalfCyclePower _secondPowerSignal;
        private readonly SignalHalfCyclePower _thirdPowerSignal;

        /// <summary>
        /// Set by CheckParameters. Calculate and ResetClaculationsOfFollowSignal dereference it, so
        /// CheckParameters has to run before either of them.
        /// </summary>
        private CalculateParameters _params;

        #region Calculation and flags
        /// <summary>
        /// True once Calculate has run since the last reset, which keeps Calculate from recomputing
        /// the same half-cycle.
        /// </summary>
        private Boolean _isCalculating;
        /// <summary>
        /// Per-group flags derived by CheckParameters and cleared by CalculatePower once each group
        /// is filled.
        /// </summary>
        private Boolean _isCalcActPwr;
        private Boolean _isCalcReactPwr;
        private Boolean _isCalcAppPwr;
        private Boolean _isCalcPwrFactor;

        private readonly Object _calculationLock = new object();
        #endregion

        public SignalHalfCyclePowerTriple(SignalHalfCyclePower firstPowerSignal, SignalHalfCyclePower secondPowerSignal,
            SignalHalfCyclePower thirdPowerSignal)
        {
            this._firstPowerSignal = firstPowerSignal;
            this._secondPowerSignal = secondPowerSignal;
            this._thirdPowerSignal = thirdPowerSignal;
        }

        /// <summary>
        /// True only when all three signals report IsEqualSignals.
        /// </summary>
        public Boolean IsEqualSignals
        {
            get
            {
                return this._firstPowerSignal.IsEqualSignals && this._secondPowerSignal.IsEqualSignals &&
                       this._thirdPowerSignal.IsEqualSignals;
            }
        }


        /// <summary>
        /// Потужність гармоники
        /// P(k)=U(k)I(k)cos(ψu(k) − ψi(k)),
        /// </summary>
        public Double[] ActivePowerValue { get; private set; }

        public Double[] ActivePowerFundamentalValue { get; private set; }
        public Double[] ActivePowerHarmonicsValue { get; private set; }

        /// <summary>
        /// Реактивна потужність з IEEE 1459
        /// </summary>
        public Double[] ReactivePowerValue { get; private set; }

        public Double[] ReactivePowerFundamentalValue { get; private set; }
        public Double[] ReactivePowerHarmonicsValue { get; private set; }

        /// <summary>
        /// Повна потужність з IEEE 1459
        /// </summary>
        public Double[] ApparentPowerValue { get; private set; }

        public Double[] ApparentPowerFundamentalValue { get; private set; }
        public Double[] ApparentPowerHarmonicsValue { get; private set; }

        /// <summary>
        /// Коефіціент потужності (FP)
        /// </summary>
        public Double[] PowerFactorValue { get; private set; }

        public Double[] PowerFactorFundamentalValue { get; private set; }
        public Double[] PowerFactorHarmonicsValue { get; private set; }

        public void Calculate()
        {
            // When DoCalculation is false nothing is computed and _isCalculating is left as it
            // was.
            if (!this._params.DoCalculation) return;

            lock (_calculationLock )
            {
                if (!this._isCalculating)
                {
                    CalculatePower();
                }
                System.Threading.Thread.MemoryBarrier();
                // The flag is set even when CalculatePower was skipped, so every further call does
                // nothing until the reset.
                this._isCalculating = true;
            }
        }

        /// <summary>
        /// The groups run in this order because the power factor step reads the ActivePower,
        /// ReactivePower and ApparentPower arrays filled above. CheckParameters forces those three
        /// groups on whenever any power factor output is requested.
        /// </summary>
        private void CalculatePower()
        {
            if (this._isCalcActPwr)
            {
                // Sums the three signals' ActivePowerValue arrays. The fundamental and harmonics
                // arrays below are summed the same way.
                this.ActivePowerValue = ZipValues(this._firstPowerSignal.ActivePowerValue,
                    this._secondPowerSignal.ActivePowerValue, this._thirdPowerSignal.ActivePowerValue);

                this.ActivePowerFundamentalValue = ZipValues(this._firstPowerSignal.ActivePowerFundamentalValue,
                    this._secondPowerSignal.ActivePowerFundamentalValue, this._thirdPowerSignal.ActivePowerFundamentalValue);

                this.ActivePowerHarmonicsValue = ZipValues(this._firstPowerSignal.ActivePowerHarmonicsValue,
                    this._secondPowerSignal.ActivePowerHarmonicsValue, this._thirdPowerSignal.ActivePowerHarmonicsValue);

                // Clearing the flag means another CalculatePower pass, without a new
                // CheckParameters, leaves these arrays as they are.
                this._isCalcActPwr = false;
            }

            if (this._isCalcReactPwr)
            {
                this.ReactivePowerValue = ZipValues(this._firstPowerSignal.ReactivePowerValue,
                    this._secondPowerSignal.ReactivePowerValue, this._thirdPowerSignal.ReactivePowerValue);

                this.ReactivePowerFundamentalValue = ZipValues(this._firstPowerSignal.ReactivePowerFundamentalValue,
                    this._secondPowerSignal.ReactivePowerFundamentalValue, this._thirdPowerSignal.ReactivePowerFundamentalValue);

                this.ReactivePowerHarmonicsValue = ZipValues(this._firstPowerSignal.ReactivePowerHarmonicsValue,
                    this._secondPowerSignal.ReactivePowerHarmonicsValue, this._thirdPowerSignal.ReactivePowerHarmonicsValue);

                this._isCalcReactPwr = false;
            }

            if (this._isCalcAppPwr)
            {
                this.ApparentPowerValue = ZipValues(this._firstPowerSignal.ApparentPowerValue,
                    this._secondPowerSignal.ApparentPowerValue, this._thirdPowerSignal.ApparentPowerValue);

                this.ApparentPowerFundamentalValue = ZipValues(this._firstPowerSignal.ApparentPowerFundamentalValue,
                    this._secondPowerSignal.ApparentPowerFundamentalValue, this._thirdPowerSignal.ApparentPowerFundamentalValue);

                this.ApparentPowerHarmonicsValue = ZipValues(this._firstPowerSignal.ApparentPowerHarmonicsValue,
                    this._secondPowerSignal.ApparentPowerHarmonicsValue, this._thirdPowerSignal.ApparentPowerHarmonicsValue);

                this._isCalcAppPwr = false;
            }

            if (this._isCalcPwrFactor)
            {
                this.PowerFactorValue = CalcPowerFactor(this.ActivePowerValue, this.ReactivePowerValue, this.ApparentPowerValue);
                this.PowerFactorFundamentalValue = CalcPowerFactor(this.ActivePowerFundamentalValue, this.ReactivePowerFundamentalValue, this.ApparentPowerFundamentalValue);
                this.PowerFactorHarmonicsValue = CalcPowerFactor(this.ActivePowerHarmonicsValue, this.ReactivePowerHarmonicsValue, this.ApparentPowerHarmonicsValue);
                this._isCalcPwrFactor = false;
            }
        }

        /// <summary>
        /// Params is kept and forwarded to each held signal before the flags are derived.
        /// </summary>
        public void CheckParameters(CalculateParameters Params)
        {
            this._params = Params;
            this._firstPowerSignal.CheckParameters(this._params);
            this._secondPowerSignal.CheckParameters(this._params);
            this._thirdPowerSignal.CheckParameters(this._params);
            
            // Power factor is decided first because each of the three power flags below is also
            // forced true by it.
            this._isCalcPwrFactor = this._params.DoPowerFactor || this._params.DoPowerFactorHarmonics ||
                                    this._params.DoPowerFactorFundamental;

            this._isCalcActPwr = this._params.DoActivePower || this._params.DoActivePowerHarmonics ||
                                 this._params.DoActivePowerFundamental || this._isCalcPwrFactor;

            this._isCalcReactPwr = this._params.DoReactivePower || this._params.DoReactivePowerHarmonics ||
                                   this._params.DoReactivePowerFundamental || this._isCalcPwrFactor;

            this._isCalcAppPwr = this._params.DoApparentPower || this._params.DoApparentPowerHarmonics ||
                                 this._params.DoApparentPowerFundamental || this._isCalcPwrFactor;
        }

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
        }

        public void InitTimes(long startTime, long endTime)
        {
        }

        public Boolean IsCalcFlicker { get; set; }
        /// <summary>
        /// Each argument's VoltageSignal, CurrentSignal, HarmonicsStruct and IsEqualSignals go to
        /// the matching held signal: first to first, second to second and third to third.
        /// </summary>
        public void SetNextSignal(SignalHalfCyclePower currentHalfCycle1, SignalHalfCyclePower currentHalfCycle2,
                                  SignalHalfCyclePower currentHalfCycle3)
        {
            _firstPowerSignal.SetNextSignal(currentHalfCycle1.VoltageSignal, currentHalfCycle1.CurrentSignal, currentHalfCycle1.HarmonicsStruct, currentHalfCycle1.IsEqualSignals);
            _secondPowerSignal.SetNextSignal(currentHalfCycle2.VoltageSignal, currentHalfCycle2.CurrentSignal, currentHalfCycle2.HarmonicsStruct, currentHalfCycle2.IsEqualSignals);
            _thirdPowerSignal.SetNextSignal(currentHalfCycle3.VoltageSignal, currentHalfCycle3.CurrentSignal, currentHalfCycle3.HarmonicsStruct, currentHalfCycle3.IsEqualSignals);
        }

        /// <summary>
        /// Derives the group flags again from the stored parameters, since CalculatePower cleared
        /// them, and lets the next Calculate run.
        /// </summary>
        public void ResetClaculationsOfFollowSignal()
        {
            this.CheckParameters(_params);
            this._isCalculating = false;
        }

        /// <summary>
        /// Adds the arrays element by element. Zip stops at the shortest input, so [1,2,3], [10,20]
        /// and [100,200,300] give [111,222]. With no extra lists, the first list is returned as a
        /// new array.
        /// </summary>
        private static Double[] ZipValues(IEnumerable<Double> firstList, params Double[][] lists)
        {
            IEnumerable<double> res = firstList;

            foreach (var list in lists)
                res = res.Zip(list, (i, j) => i + j);

            return res.ToArray();
        }

        /// <summary>
        /// Each element comes from SignalCyclePower.CalculatePowerFactorValue applied to the
        /// matching entries. Only the shortest length is used, so lengths 5, 4 and 6 give four
        /// results, and any empty input gives an empty array.
        /// </summary>
        private static Double[] CalcPowerFactor(Double[] active, Double[] reactive, Double[] apparent)
        {
            var res = new List<Double>();
            var length = Math.Min(Math.Min(active.Length, reactive.Length), apparent.Length);
            for (var i = 0; i < length; i++)
            {
                res.Add(SignalCyclePower.CalculatePowerFactorValue(active[i], reactive[i], apparent[i]));
            }
            return res.ToArray();
        }
    }
}
