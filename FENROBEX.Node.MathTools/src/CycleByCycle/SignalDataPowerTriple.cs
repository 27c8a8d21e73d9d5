/*
 * Combines three per-phase power calculators into totals for a three-phase system, one cycle at a
 * time. A caller first binds the phases, through a constructor or InitializeData. It then
 * registers each wanted quantity with an InitializeSummary method, which creates that quantity's
 * summary store, marks it as needed, switches on the matching computation in the phases and, for
 * averaged summaries, adds a summing callback to a shared set. Each cycle is then driven by
 * NextCycle, Calculate and SummUp, in that order: the phases are stepped, the needed totals and
 * power factors are computed, and the fresh values are fed into every registered summary and
 * statistic, weighted by the first phase's cycle duration. A single-phase mode points all three
 * phase slots at one object and reports zeros instead of sums.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.MathTools.ClassA;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Totals are plain sums of the three phases' values, and each power factor is derived from
    /// those summed totals rather than averaged from per-phase factors. The Needed flags, the
    /// summary objects and the callback set are the state shared by the initializers, Calculate and
    /// SummUp.
    /// </summary>
    public class SignalDataPowerTriple : ISignalBase, ISignalPowerBase
    {
        #region private members
        /// <summary>
        /// Signature of the per-quantity summing callbacks; the argument is the cycle duration that
        /// SummUp passes as the weight for the current value.
        /// </summary>
        private delegate void delegate_SummUp(double Duration);

        /// <summary>
        /// Holds one summing callback per registered averaged quantity, and SummUp invokes each one
        /// once per cycle. An initializer adds its callback only when it creates its summary, so a
        /// quantity is summed once per cycle however many attributes are attached to it. Statistics
        /// stores are not in this set; SummUp drives them through their own flags.
        /// </summary>
        private HashSet<delegate_SummUp> _Delegetas;

        /// <summary>
        /// Cycle counter owned by this object, advanced by NextCycle and compared with each phase's
        /// own counter. The public CurrentCycle property reports the first phase's counter, not
        /// this one.
        /// </summary>
        private int _CurrentCycle;

        /// <summary>
        /// Per-phase calculators. In single-phase mode all three refer to the same object, so a
        /// switch set through _P2 or _P3 lands on _P1.
        /// </summary>
        SignalDataPower _P1;
        SignalDataPower _P2;
        SignalDataPower _P3;
        // General parameters
        private double _ActivePower;
        /// <summary>
        /// Each total is overwritten by Calculate only while its Needed flag is set; otherwise it
        /// keeps the value from the last cycle that computed it, which is zero on a fresh object.
        /// </summary>
        private double _ReactivePower;
        private double _ApparentPower;
        private double _PowerFactor;
        private double _ActivePowerFundamental;
        private double _ReactivePowerFundamental;
        private double _ApparentPowerFundamental;
        private double _PowerFactorFundamental;
        private double _ActivePowerHarmonics;
        private double _ReactivePowerHarmonics;
        private double _ApparentPowerHarmonics;
        private double _PowerFactorHarmonics;

        // Summary Data
        private SummaryData _SummaryDataActivePower;
        /// <summary>
        /// Set by the active-power initializer and by the active-power statistics initializer.
        /// Calculate reads it to decide whether to sum the active power of the phases.
        /// </summary>
        private bool _IsActivePowerNeeded;
        private SummaryData _SummaryDataReactivePower;
        private bool _IsReactivePowerNeeded;
        private SummaryData _SummaryDataApparentPower;
        private bool _IsApparentPowerNeeded;
        private SummaryData _SummaryDataPowerFactor;
        private bool _IsPowerFactorNeeded;

        /// <summary>
        /// Same summary and flag pairing as the general quantities, for the fundamental component.
        /// </summary>
        private SummaryData _SummaryDataActivePowerFundamental;
        private bool _IsActivePowerFundamentalNeeded;
        private SummaryData _SummaryDataReactivePowerFundamental;
        private bool _IsReactivePowerFundamentalNeeded;
        private SummaryData _SummaryDataApparentPowerFundamental;
        private bool _IsApparentPowerFundamentalNeeded;
        private SummaryData _SummaryDataPowerFactorFundamental;
        private bool _IsPowerFactorFundamentalNeeded;

        /// <summary>
        /// Same summary and flag pairing as the general quantities, for the harmonic component.
        /// </summary>
        private SummaryData _SummaryDataHarmonicsActivePower;
        private bool _IsHarmonicsActivePowerNeeded;
        private SummaryData _SummaryDataHarmonicsReactivePower;
        private bool _IsHarmonicsReactivePowerNeeded;
        private SummaryData _SummaryDataHarmonicsApparentPower;
        private bool _IsHarmonicsApparentPowerNeeded;
        private SummaryData _SummaryDataHarmonicsPowerFactor;
        private bool _IsHarmonicsPowerFactorNeeded;

        // Summary Data Statistics
        private SummaryDataStatistics _SummaryDataActivePowerStatistics;
        /// <summary>
        /// Statistics flags are tested only by SummUp, not by the gate at the top of Calculate;
        /// each statistics initializer therefore also sets the base Needed flag for its quantity.
        /// </summary>
        private bool _IsActivePowerStatisticsNeeded;
        private SummaryDataStatistics _SummaryDataReactivePowerStatistics;
        private bool _IsReactivePowerStatisticsNeeded;
        private SummaryDataStatistics _SummaryDataApparentPowerStatistics;
        private bool _IsApparentPowerStatisticsNeeded;
        private SummaryDataStatistics _SummaryDataPowerFactorStatistics;
        private bool _IsPowerFactorStatisticsNeeded;

        /// <summary>
        /// True when built from one phase only. _P2 and _P3 then refer to the same object as _P1
        /// and are not stepped or summed separately.
        /// </summary>
        private bool _isNotRightTopology;
        /// <summary>
        /// True only after Reset; both constructors and both InitializeData overloads clear it.
        /// </summary>
        private bool _IsInitialized;
        #endregion

        /// <summary>
        /// Binds three separate phases in three-phase mode. The Needed flags, totals and summaries
        /// keep their default values of false, zero and null until registration methods run.
        /// </summary>
        public SignalDataPowerTriple(SignalDataPower P1, SignalDataPower P2, SignalDataPower P3)
        {
            this._P1 = P1;
            this._P2 = P2;
            this._P3 = P3;
            this._CurrentCycle = 0;
            this._isNotRightTopology = false;
            this._Delegetas = new HashSet<delegate_SummUp>();
            this._IsInitialized = false;
        }

        /// <summary>
        /// Constructor with only one phase - this option called if the other phases invalid channels
        /// </summary>
        /// <param name="P1"></param>
        public SignalDataPowerTriple(SignalDataPower P1)
        {
            // Points all three slots at P1, so every switch the initializers set on _P2 and _P3
            // reaches the same object. The flag selects single-phase handling in NextCycle and
            // Calculate.
            this._P1 = P1;
            this._P2 = P1;
            this._P3 = P1;
            this._CurrentCycle = 0;
            this._isNotRightTopology = true;
            this._Delegetas = new HashSet<delegate_SummUp>();
            this._IsInitialized = false;
        }

        /// <summary>
        /// Advances this object's counter, then steps each phase only while that phase's own
        /// counter is behind. Example: when this counter moves from 4 to 5, a phase reporting 4 is
        /// stepped, while a phase already reporting 5 is left alone, so a phase advanced elsewhere
        /// is not stepped twice.
        /// </summary>
        public void NextCycle()
        {
            _CurrentCycle++;
            if (_isNotRightTopology == false)
            {
                if (_P1.CurrentCycle < _CurrentCycle)
                {
                    _P1.NextCycle();
                }
                if (_P2.CurrentCycle < _CurrentCycle)
                {
                    _P2.NextCycle();
                }
                if (_P3.CurrentCycle < _CurrentCycle)
                {
                    _P3.NextCycle();
                }
            }
            else//case of one channel missing
            {
                // Only _P1 is checked here, because the other two slots refer to the same object
                // and stepping them would repeat this step.
                if (_P1.CurrentCycle < _CurrentCycle)
                {
                    _P1.NextCycle();
                }
            }
        }

        /// <summary>
        /// Does work only when at least one of the twelve averaged-quantity flags is set;
        /// registered statistics still trigger it because their initializers set the base flags.
        /// The phases compute first and the totals are summed afterwards. It must run after
        /// NextCycle and before SummUp, since SummUp reads the fields filled here.
        /// </summary>
        public void Calculate()
        {
            if (_IsActivePowerNeeded || _IsApparentPowerNeeded ||
                   _IsPowerFactorNeeded || _IsReactivePowerNeeded ||
                   _IsActivePowerFundamentalNeeded || _IsApparentPowerFundamentalNeeded ||
                   _IsPowerFactorFundamentalNeeded || _IsReactivePowerFundamentalNeeded ||
                   _IsHarmonicsActivePowerNeeded || _IsHarmonicsReactivePowerNeeded ||
                   _IsHarmonicsApparentPowerNeeded || _IsHarmonicsPowerFactorNeeded)
            {
                if (_isNotRightTopology == false)
                {
                    // Each phase computes the values switched on by the initializers before its
                    // properties are read for the sums below.
                    _P1.Calculate();
                    _P2.Calculate();
                    _P3.Calculate();

                    #region general calculations
                    // The power factor needs all three general totals, so asking for it forces
                    // their flags on before the sums are taken. The flags then stay set for every
                    // later cycle.
                    if (_IsPowerFactorNeeded)
                    {
                        _IsActivePowerNeeded = true;
                        _IsReactivePowerNeeded = true;
                        _IsApparentPowerNeeded = true;
                    }

                    if (_IsActivePowerNeeded)
                    {
                        // Example: phase values of 100, 120 and 80 give a total of 300.
                        _ActivePower = _P1.ActivePower + _P2.ActivePower + _P3.ActivePower;
                    }
                    if (_IsReactivePowerNeeded)
                    {
                        _ReactivePower = _P1.ReactivePower + _P2.ReactivePower + _P3.ReactivePower;
                    }
                    if (_IsApparentPowerNeeded)
                    {
                        _ApparentPower = _P1.ApparentPower + _P2.ApparentPower + _P3.ApparentPower;
                    }
                    // The power factor is |P/S| carrying the sign of the reactive total, and a
                    // zero reactive total counts as positive. Example: P = 300, S = 400 and Q =
                    // -200 give 0.75 × -1 = -0.75, while Q = 0 gives 0.75.
                    if (_IsPowerFactorNeeded)
                    {
                        // A zero apparent total would make the ratio undefined, so that case is
                        // sent to the NaN branch instead.
                        if (_ApparentPower != 0)
                        {
                            double sign;

                            if (_ReactivePower != 0)
                            {
                                sign = Math.Sign(_ReactivePower);
                            }
                            else
                            {
                                sign = 1;
                            }
                            // calculating Power factor phase
                            _PowerFactor = Math.Abs(_ActivePower / _ApparentPower) * sign;
                        }
                        else
                        {
                            // SummUp passes NaN on unchanged to the power-factor summary and
                            // statistic.
                            _PowerFactor = Double.NaN;
                        }
                    }
                    #endregion

                    #region fundamental calculations
                    // Same forcing rule as the general block, so the fundamental factor is always
                    // built from totals of this same cycle.
                    if (_IsPowerFactorFundamentalNeeded)
                    {
                        _IsActivePowerFundamentalNeeded = true;
                        _IsReactivePowerFundamentalNeeded = true;
                        _IsApparentPowerFundamentalNeeded = true;
                    }

                    if (_IsActivePowerFundamentalNeeded)
                    {
                        // Sums only the fundamental component the phases produce when their
                        // fundamental switches are on.
                        _ActivePowerFundamental = _P1.ActivePowerFundamental + _P2.ActivePowerFundamental + _P3.ActivePowerFundamental;
                    }
                    if (_IsReactivePowerFundamentalNeeded)
                    {
                        _ReactivePowerFundamental = _P1.ReactivePowerFundamental + _P2.ReactivePowerFundamental + _P3.ReactivePowerFundamental;
                    }
                    if (_IsApparentPowerFundamentalNeeded)
                    {
                        _ApparentPowerFundamental = _P1.ApparentPowerFundamental + _P2.ApparentPowerFundamental + _P3.ApparentPowerFundamental;
                    }
                    // Same rule as the general power factor: the magnitude of the fundamental P/S
                    // ratio signed by the fundamental reactive total, or NaN when the fundamental
                    // apparent total is zero.
                    if (_IsPowerFactorFundamentalNeeded)
                    {
                        if (_ApparentPowerFundamental != 0)
                        {
                            double sign;
                            if (_ReactivePowerFundamental != 0)
                            {
                                sign = Math.Sign(_ReactivePowerFundamental);
                            }
                            else
                            {
                                sign = 1;
                            }
                            // calculating Power factor phase
                            _PowerFactorFundamental = Math.Abs(_ActivePowerFundamental / _ApparentPowerFundamental) * sign;
                        }
                        else
                        {
                            _PowerFactorFundamental = Double.NaN;
                        }
                    }
                    #endregion

                    #region harmonic calculations
                    // Same forcing rule, so the harmonic factor uses the harmonic totals of this
                    // cycle.
                    if (_IsHarmonicsPowerFactorNeeded)
                    {
                        _IsHarmonicsActivePowerNeeded = true;
                        _IsHarmonicsReactivePowerNeeded = true;
                        _IsHarmonicsApparentPowerNeeded = true;
                    }

                    // These sums read the phases' harmonics properties. The switches the harmonics
                    // initializers set on the phases are the general active, reactive and apparent
                    // ones.
                    if (_IsHarmonicsActivePowerNeeded)
                    {
                        _ActivePowerHarmonics = _P1.HarmonicsActivePower + _P2.HarmonicsActivePower + _P3.HarmonicsActivePower;
                    }
                    if (_IsHarmonicsReactivePowerNeeded)
                    {
                        _ReactivePowerHarmonics = _P1.HarmonicsReactivePower + _P2.HarmonicsReactivePower + _P3.HarmonicsReactivePower;
                    }
                    if (_IsHarmonicsApparentPowerNeeded)
                    {
                        _ApparentPowerHarmonics = _P1.HarmonicsApparentPower + _P2.HarmonicsApparentPower + _P3.HarmonicsApparentPower;
                    }
                    // Same sign and NaN rule as the other two power factors, applied to the
                    // harmonic totals.
                    if (_IsHarmonicsPowerFactorNeeded)
                    {
                        if (_ApparentPowerHarmonics != 0)
                        {
                            double sign;
                            if (_ReactivePowerHarmonics != 0)
                            {
                                sign = Math.Sign(_ReactivePowerHarmonics);
                            }
                            else
                            {
                                sign = 1;
                            }
                            // calculating Power factor phase
                            _PowerFactorHarmonics = Math.Abs(_ActivePowerHarmonics / _ApparentPowerHarmonics) * sign;
                        }
                        else
                        {
                            _PowerFactorHarmonics = Double.NaN;
                        }
                    }
                    #endregion
                }
                else
                {
                    // Single-phase mode skips the phase calculation and reports zero for the
                    // general and fundamental totals and factors. In this mode a power factor is
                    // zero, not NaN. Harmonic fields are not touched, so they keep their last
                    // values. SummUp still runs, so the registered summaries receive these zeros.
                    _ActivePower = 0;
                    _ReactivePower = 0;
                    _ApparentPower = 0;
                    _PowerFactor = 0;
                    _ActivePowerFundamental = 0;
                    _ReactivePowerFundamental = 0;
                    _ApparentPowerFundamental = 0;
                    _PowerFactorFundamental = 0;
                }
            }
        }

        /// <summary>
        /// Leaves every total as it is.
        /// </summary>
        public void CalculateInSuppressMode()
        {
        }

        /// <summary>
        /// Gives each registered summary the value that Calculate left for this cycle, weighted by
        /// the first phase's cycle duration. The callbacks run in the set's enumeration order,
        /// which is not defined; each one reads a separate field, so the order does not change the
        /// results. The statistics follow, each guarded by its own flag.
        /// </summary>
        public void SummUp()
        {
            foreach (delegate_SummUp element in _Delegetas)
            {
                // CycleDuration is read again for every callback and statistic, always from _P1.
                element(CycleDuration);
            }

            // The statistics stores receive the same general totals that the averaged summaries
            // use.
            if (_IsActivePowerStatisticsNeeded == true)
            {
                SummUpActivePowerStatistic(CycleDuration);
            }
            if (_IsReactivePowerStatisticsNeeded == true)
            {
                SummUpReactivePowerStatistic(CycleDuration);
            }
            if (_IsApparentPowerStatisticsNeeded == true)
            {
                SummUpApparentPowerStatistic(CycleDuration);
            }
            if (_IsPowerFactorStatisticsNeeded == true)
            {
                SummUpPowerFactorStatistic(CycleDuration);
            }
        }

        /// <summary>
        /// //Summup in suppress mode
        /// </summary>
        public void SummUpInSuppressMode()
        {

        }



        #region ICycleData Members
        /// <summary>
        /// Not implemented
        /// </summary>
        public void AddCycleToQueue()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Both topologies report the first phase's count. The initializers use this count to size
        /// each new SummaryData, so _P1 must be bound before any of them runs.
        /// </summary>
        public int NumberOfCycles
        {
            get
            {
                if (_isNotRightTopology == false)
                {
                    return (_P1.NumberOfCycles);
                }
                else
                {
                    return (_P1.NumberOfCycles);
                }
            }
        }

        /// <summary>
        /// Reports the first phase's counter, which can differ from the private counter that
        /// NextCycle keeps.
        /// </summary>
        public int CurrentCycle
        {
            get
            {
                if (_isNotRightTopology == false)
                {
                    return (_P1.CurrentCycle);
                }
                else
                {
                    return (_P1.CurrentCycle);
                }
            }
        }

        /// <summary>
        /// The weight that SummUp passes to every summary, taken from the first phase and used for
        /// all three.
        /// </summary>
        public double CycleDuration
        {
            get
            {
                if (_isNotRightTopology == false)
                {
                    return (_P1.CycleDuration);
                }
                else
                {
                    return (_P1.CycleDuration);
                }
            }
        }

        /// <summary>
        /// Taken from the first phase in both topologies.
        /// </summary>
        public bool IsFirstCycle
        {
            get
            {
                if (_isNotRightTopology == false)
                {
                    return (_P1.IsFirstCycle);
                }
                else
                {
                    return (_P1.IsFirstCycle);
                }
            }
        }

        /// <summary>
        /// Taken from the first phase in both topologies.
        /// </summary>
        public bool IsLastCycle
        {
            get
            {
                if (_isNotRightTopology == false)
                {
                    return (_P1.IsLastCycle);
                }
                else
                {
                    return (_P1.IsLastCycle);
                }
            }
        }
        #endregion

        #region ISignalData Members
        /// <summary>
        /// The statistics initializers copy this value and SignalEndTime into their stores; the
        /// first phase's times stand for the whole triple.
        /// </summary>
        public long SignalStartTime
        {
            get
            {
                return (_P1.SignalStartTime);
            }
        }

        public long SignalEndTime
        {
            get
            {
                return (_P1.SignalEndTime);
            }
        }

        #endregion

        #region ISignalPowerTriple Members
        /// <summary>
        /// Private read access to the general totals; the results reach callers through the summary
        /// properties instead.
        /// </summary>
        private double ActivePower
        {
            get
            {
                return (_ActivePower);
            }
        }

        private double ReActivePower
        {
            get
            {
                return (_ReactivePower);
            }
        }

        private double ApparentPower
        {
            get
            {
                return (_ApparentPower);
            }
        }

        private double PowerFactor
        {
            get
            {
                return (_PowerFactor);
            }
        }


        /// <summary>
        /// The first call creates the summary, sized by NumberOfCycles and using the given
        /// averaging type. It also marks active power as needed, registers the callback and
        /// switches on active power in every phase. Every call adds its attribute to that same
        /// summary, so the AvgType of later calls is not used. This needs bound phases and a
        /// non-null callback set.
        /// </summary>
        public void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePower == null)
            {
                _SummaryDataActivePower = new SummaryData(NumberOfCycles, AvgType);
                _IsActivePowerNeeded = true;
                delegate_SummUp SummUpActivePowerDel = new delegate_SummUp(SummUpActivePower);
                _Delegetas.Add(SummUpActivePowerDel);
                _P1.DoActivePower = true;
                _P2.DoActivePower = true;
                _P3.DoActivePower = true;
            }
            // Runs on every call, including repeated ones, so a single summary can collect several
            // attributes.
            _SummaryDataActivePower.AddAttribute(Attribute);

        }

        /// <summary>
        /// Callback registered by the initializer above. It feeds the latest active total, weighted
        /// by the cycle duration.
        /// </summary>
        public void SummUpActivePower(double CurrentCycleDuration)
        {
            _SummaryDataActivePower.SummUp(_ActivePower, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern as the general active initializer, but it switches on the fundamental
        /// active computation in the phases.
        /// </summary>
        public void InitializeSummaryActivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataActivePowerFundamental == null)
            {
                _SummaryDataActivePowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _IsActivePowerFundamentalNeeded = true;
                delegate_SummUp SummUpActivePowerFundamentalDel = new delegate_SummUp(SummUpActivePowerFundamental);
                _Delegetas.Add(SummUpActivePowerFundamentalDel);
                _P1.DoActivePowerFundamental = true;
                _P2.DoActivePowerFundamental = true;
                _P3.DoActivePowerFundamental = true;
            }
            _SummaryDataActivePowerFundamental.AddAttribute(Attribute);

        }

        public void SummUpActivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataActivePowerFundamental.SummUp(_ActivePowerFundamental, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, but the phases receive the general active-power switch; Calculate then
        /// sums their harmonics active values.
        /// </summary>
        public void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsActivePower == null)
            {
                _SummaryDataHarmonicsActivePower = new SummaryData(NumberOfCycles, AvgType);
                _IsHarmonicsActivePowerNeeded = true;
                delegate_SummUp SummUpHarmonicsActivePowerDel = new delegate_SummUp(SummUpHarmonicsActivePower);
                _Delegetas.Add(SummUpHarmonicsActivePowerDel);
                _P1.DoActivePower = true;
                _P2.DoActivePower = true;
                _P3.DoActivePower = true;
            }
            _SummaryDataHarmonicsActivePower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsActivePower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsActivePower.SummUp(_ActivePowerHarmonics, CurrentCycleDuration);
        }

        /// <summary>
        /// Registers no callback; instead it sets the statistics flag that SummUp tests directly.
        /// The store is created once, with the first Step. The start and end times are copied from
        /// the first phase on every call, so calling again after rebinding the phases refreshes
        /// them.
        /// </summary>
        public void InitializeSummaryActivePowerStatistic(Server.Common.Data.StatisticDataStep Step)
        {
            if (_SummaryDataActivePowerStatistics == null)
            {
                _SummaryDataActivePowerStatistics = new SummaryDataStatistics(Step);
            }
            _IsActivePowerNeeded = true;
            _P1.DoActivePower = true;
            _P2.DoActivePower = true;
            _P3.DoActivePower = true;

            _IsActivePowerStatisticsNeeded = true;

            _SummaryDataActivePowerStatistics.StartTime = SignalStartTime;
            _SummaryDataActivePowerStatistics.EndTime = SignalEndTime;

        }

        /// <summary>
        /// SummUp calls this after the callbacks, with the same cycle duration.
        /// </summary>
        public void SummUpActivePowerStatistic(double CurrentCycleDuration)
        {
            _SummaryDataActivePowerStatistics.AddValue(_ActivePower, CurrentCycleDuration);
        }


        /// <summary>
        /// Same pattern as the active-power initializer, for reactive power.
        /// </summary>
        public void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReactivePower == null)
            {
                _SummaryDataReactivePower = new SummaryData(NumberOfCycles, AvgType);
                _IsReactivePowerNeeded = true;
                delegate_SummUp SummUpReactivePowerDel = new delegate_SummUp(SummUpReactivePower);
                _Delegetas.Add(SummUpReactivePowerDel);
                _P1.DoReactivePower = true;
                _P2.DoReactivePower = true;
                _P3.DoReactivePower = true;
            }
            _SummaryDataReactivePower.AddAttribute(Attribute);

        }

        public void SummUpReactivePower(double CurrentCycleDuration)
        {
            _SummaryDataReactivePower.SummUp(_ReactivePower, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, but it switches on the fundamental reactive computation in the phases.
        /// </summary>
        public void InitializeSummaryReactivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataReactivePowerFundamental == null)
            {
                _SummaryDataReactivePowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _IsReactivePowerFundamentalNeeded = true;
                delegate_SummUp SummUpReactivePowerFundamentalDel = new delegate_SummUp(SummUpReactivePowerFundamental);
                _Delegetas.Add(SummUpReactivePowerFundamentalDel);
                _P1.DoReactivePowerFundamental = true;
                _P2.DoReactivePowerFundamental = true;
                _P3.DoReactivePowerFundamental = true;
            }
            _SummaryDataReactivePowerFundamental.AddAttribute(Attribute);

        }

        public void SummUpReactivePowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataReactivePowerFundamental.SummUp(_ReactivePowerFundamental, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, but the phases receive the general reactive-power switch, matching the
        /// other harmonics initializers.
        /// </summary>
        public void InitializeSummaryHarmonicsReActivePower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsReactivePower == null)
            {
                _SummaryDataHarmonicsReactivePower = new SummaryData(NumberOfCycles, AvgType);
                _IsHarmonicsReactivePowerNeeded = true;
                delegate_SummUp SummUpHarmonicsReActivePowerDel = new delegate_SummUp(SummUpHarmonicsReActivePower);
                _Delegetas.Add(SummUpHarmonicsReActivePowerDel);
                _P1.DoReactivePower = true;
                _P2.DoReactivePower = true;
                _P3.DoReactivePower = true;
            }
            _SummaryDataHarmonicsReactivePower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsReActivePower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsReactivePower.SummUp(_ReactivePowerHarmonics, CurrentCycleDuration);
        }

        /// <summary>
        /// Same as the active-power statistics initializer: the store is created once, while the
        /// flags, switches and times are set on every call.
        /// </summary>
        public void InitializeSummaryReactivePowerStatistic(Server.Common.Data.StatisticDataStep Step)
        {
            if (_SummaryDataReactivePowerStatistics == null)
            {
                _SummaryDataReactivePowerStatistics = new SummaryDataStatistics(Step);
            }
            _IsReactivePowerNeeded = true;
            _P1.DoReactivePower = true;
            _P2.DoReactivePower = true;
            _P3.DoReactivePower = true;

            _IsReactivePowerStatisticsNeeded = true;

            _SummaryDataReactivePowerStatistics.StartTime = SignalStartTime;
            _SummaryDataReactivePowerStatistics.EndTime = SignalEndTime;

        }

        public void SummUpReactivePowerStatistic(double CurrentCycleDuration)
        {
            _SummaryDataReactivePowerStatistics.AddValue(_ReactivePower, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, for apparent power. The local delegate name differs, but it wraps
        /// SummUpApparentPower.
        /// </summary>
        public void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPower == null)
            {
                _SummaryDataApparentPower = new SummaryData(NumberOfCycles, AvgType);
                _IsApparentPowerNeeded = true;
                delegate_SummUp SummUpPhaseAngleDel = new delegate_SummUp(SummUpApparentPower);
                _Delegetas.Add(SummUpPhaseAngleDel);
                _P1.DoApparentPower = true;
                _P2.DoApparentPower = true;
                _P3.DoApparentPower = true;
            }
            _SummaryDataApparentPower.AddAttribute(Attribute);

        }

        public void SummUpApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataApparentPower.SummUp(_ApparentPower, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, but it switches on the fundamental apparent computation in the phases.
        /// </summary>
        public void InitializeSummaryApparentPowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataApparentPowerFundamental == null)
            {
                _SummaryDataApparentPowerFundamental = new SummaryData(NumberOfCycles, AvgType);
                _IsApparentPowerFundamentalNeeded = true;
                delegate_SummUp SummUpApparentPowerFundamentalDel = new delegate_SummUp(SummUpApparentPowerFundamental);
                _Delegetas.Add(SummUpApparentPowerFundamentalDel);
                _P1.DoApparentPowerFundamental = true;
                _P2.DoApparentPowerFundamental = true;
                _P3.DoApparentPowerFundamental = true;
            }
            _SummaryDataApparentPowerFundamental.AddAttribute(Attribute);

        }

        public void SummUpApparentPowerFundamental(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerFundamental.SummUp(_ApparentPowerFundamental, CurrentCycleDuration);
        }

        /// <summary>
        /// Same pattern, but the phases receive the general apparent-power switch.
        /// </summary>
        public void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsApparentPower == null)
            {
                _SummaryDataHarmonicsApparentPower = new SummaryData(NumberOfCycles, AvgType);
                _IsHarmonicsApparentPowerNeeded = true;
                delegate_SummUp SummUpHarmonicsApparentPowerDel = new delegate_SummUp(SummUpHarmonicsApparentPower);
                _Delegetas.Add(SummUpHarmonicsApparentPowerDel);
                _P1.DoApparentPower = true;
                _P2.DoApparentPower = true;
                _P3.DoApparentPower = true;
            }
            _SummaryDataHarmonicsApparentPower.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsApparentPower(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsApparentPower.SummUp(_ApparentPowerHarmonics, CurrentCycleDuration);
        }

        /// <summary>
        /// Same as the other statistics initializers, for the apparent total.
        /// </summary>
        public void InitializeSummaryApparentPowerStatistic(Server.Common.Data.StatisticDataStep Step)
        {
            if (_SummaryDataApparentPowerStatistics == null)
            {
                _SummaryDataApparentPowerStatistics = new SummaryDataStatistics(Step);
            }
            _IsApparentPowerNeeded = true;
            _P1.DoApparentPower = true;
            _P2.DoApparentPower = true;
            _P3.DoApparentPower = true;

            _IsApparentPowerStatisticsNeeded = true;

            _SummaryDataApparentPowerStatistics.StartTime = SignalStartTime;
            _SummaryDataApparentPowerStatistics.EndTime = SignalEndTime;

        }

        public void SummUpApparentPowerStatistic(double CurrentCycleDuration)
        {
            _SummaryDataApparentPowerStatistics.AddValue(_ApparentPower, CurrentCycleDuration);
        }

        /// <summary>
        /// Power factor has no phase switch of its own. The first call switches on active, reactive
        /// and apparent power in every phase so that the totals it divides exist, and Calculate
        /// sets the three matching base flags itself.
        /// </summary>
        public void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactor == null)
            {
                _SummaryDataPowerFactor = new SummaryData(NumberOfCycles, AvgType);
                _IsPowerFactorNeeded = true;
                delegate_SummUp SummUpPowerFactorDel = new delegate_SummUp(SummUpPowerFactor);
                _Delegetas.Add(SummUpPowerFactorDel);
                _P1.DoActivePower = true;
                _P2.DoActivePower = true;
                _P3.DoActivePower = true;
                _P1.DoReactivePower = true;
                _P2.DoReactivePower = true;
                _P3.DoReactivePower = true;
                _P1.DoApparentPower = true;
                _P2.DoApparentPower = true;
                _P3.DoApparentPower = true;
            }
            _SummaryDataPowerFactor.AddAttribute(Attribute);

        }

        /// <summary>
        /// Feeds _PowerFactor, which is NaN in any cycle where the apparent total was zero.
        /// </summary>
        public void SummUpPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactor.SummUp(_PowerFactor, CurrentCycleDuration);
        }

        /// <summary>
        /// Switches on all three fundamental computations in the phases, because the fundamental
        /// factor divides fundamental totals.
        /// </summary>
        public void InitializeSummaryPowerFactorFundamental(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataPowerFactorFundamental == null)
            {
                _SummaryDataPowerFactorFundamental = new SummaryData(NumberOfCycles, AvgType);
                _IsPowerFactorFundamentalNeeded = true;
                delegate_SummUp SummUpPowerFactorFundamentalDel = new delegate_SummUp(SummUpPowerFactorFundamental);
                _Delegetas.Add(SummUpPowerFactorFundamentalDel);
                _P1.DoActivePowerFundamental = true;
                _P2.DoActivePowerFundamental = true;
                _P3.DoActivePowerFundamental = true;
                _P1.DoReactivePowerFundamental = true;
                _P2.DoReactivePowerFundamental = true;
                _P3.DoReactivePowerFundamental = true;
                _P1.DoApparentPowerFundamental = true;
                _P2.DoApparentPowerFundamental = true;
                _P3.DoApparentPowerFundamental = true;
            }
            _SummaryDataPowerFactorFundamental.AddAttribute(Attribute);

        }

        public void SummUpPowerFactorFundamental(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorFundamental.SummUp(_PowerFactorFundamental, CurrentCycleDuration);
        }

        /// <summary>
        /// Switches on the general active, reactive and apparent computations, as the other
        /// harmonics initializers do.
        /// </summary>
        public void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicsPowerFactor == null)
            {
                _SummaryDataHarmonicsPowerFactor = new SummaryData(NumberOfCycles, AvgType);
                _IsHarmonicsPowerFactorNeeded = true;
                delegate_SummUp SummUpHarmonicsPowerFactorDel = new delegate_SummUp(SummUpHarmonicsPowerFactor);
                _Delegetas.Add(SummUpHarmonicsPowerFactorDel);
                _P1.DoActivePower = true;
                _P2.DoActivePower = true;
                _P3.DoActivePower = true;
                _P1.DoReactivePower = true;
                _P2.DoReactivePower = true;
                _P3.DoReactivePower = true;
                _P1.DoApparentPower = true;
                _P2.DoApparentPower = true;
                _P3.DoApparentPower = true;
            }
            _SummaryDataHarmonicsPowerFactor.AddAttribute(Attribute);
        }

        public void SummUpHarmonicsPowerFactor(double CurrentCycleDuration)
        {
            _SummaryDataHarmonicsPowerFactor.SummUp(_PowerFactorHarmonics, CurrentCycleDuration);
        }

        /// <summary>
        /// Sets _IsPowerFactorNeeded so that Calculate computes the factor, which in turn forces
        /// the three base totals. The times and phase switches are refreshed on every call.
        /// </summary>
        public void InitializeSummaryPowerFactorStatistic(Server.Common.Data.StatisticDataStep Step)
        {
            if (_SummaryDataPowerFactorStatistics == null)
            {
                _SummaryDataPowerFactorStatistics = new SummaryDataStatistics(Step);
            }
            _IsPowerFactorNeeded = true;

            _IsPowerFactorStatisticsNeeded = true;

            _SummaryDataPowerFactorStatistics.StartTime = SignalStartTime;
            _SummaryDataPowerFactorStatistics.EndTime = SignalEndTime;

            _P1.DoActivePower = true;
            _P2.DoActivePower = true;
            _P3.DoActivePower = true;
            _P1.DoReactivePower = true;
            _P2.DoReactivePower = true;
            _P3.DoReactivePower = true;
            _P1.DoApparentPower = true;
            _P2.DoApparentPower = true;
            _P3.DoApparentPower = true;
        }

        public void SummUpPowerFactorStatistic(double CurrentCycleDuration)
        {
            _SummaryDataPowerFactorStatistics.AddValue(_PowerFactor, CurrentCycleDuration);
        }


        /// <summary>
        /// Null until the matching initializer has run, and null again after Reset.
        /// </summary>
        public SummaryData SummaryActivePower
        {
            get
            {
                return (_SummaryDataActivePower);
            }
        }

        public SummaryData SummaryReActivePower
        {
            get
            {
                return (_SummaryDataReactivePower);
            }
        }

        public SummaryData SummaryApparentPower
        {
            get
            {
                return (_SummaryDataApparentPower);
            }
        }

        public SummaryData SummaryPowerFactor
        {
            get
            {
                return (_SummaryDataPowerFactor);
            }
        }

        public SummaryData SummaryActivePowerFundamental
        {
            get
            {
                return (_SummaryDataActivePowerFundamental);
            }
        }

        public SummaryData SummaryReActivePowerFundamental
        {
            get
            {
                return (_SummaryDataReactivePowerFundamental);
            }
        }

        public SummaryData SummaryApparentPowerFundamental
        {
            get
            {
                return (_SummaryDataApparentPowerFundamental);
            }
        }

        public SummaryData SummaryPowerFactorFundamental
        {
            get
            {
                return (_SummaryDataPowerFactorFundamental);
            }
        }

        public SummaryData SummaryHarmonicsActivePower
        {
            get
            {
                return (_SummaryDataHarmonicsActivePower);
            }
        }

        public SummaryData SummaryHarmonicsReActivePower
        {
            get
            {
                return (_SummaryDataHarmonicsReactivePower);
            }
        }

        public SummaryData SummaryHarmonicsApparentPower
        {
            get
            {
                return (_SummaryDataHarmonicsApparentPower);
            }
        }

        public SummaryData SummaryHarmonicsPowerFactor
        {
            get
            {
                return (_SummaryDataHarmonicsPowerFactor);
            }
        }

        /// <summary>
        /// Null until the matching statistics initializer has run. Reset clears the flag that feeds
        /// these stores but keeps the stores, so a later statistics initializer reuses the existing
        /// store with its first Step.
        /// </summary>
        public SummaryDataStatistics SummaryActivePowerStatistics
        {
            get
            {
                return (_SummaryDataActivePowerStatistics);
            }
        }

        public SummaryDataStatistics SummaryReactivePowerStatistics
        {
            get
            {
                return (_SummaryDataReactivePowerStatistics);
            }
        }

        public SummaryDataStatistics SummaryApparentPowerStatistics
        {
            get
            {
                return (_SummaryDataApparentPowerStatistics);
            }
        }

        public SummaryDataStatistics SummaryPowerFactorStatistics
        {
            get
            {
                return (_SummaryDataPowerFactorStatistics);
            }
        }

        /// <summary>
        /// Does nothing, whatever the argument; the harmonic totals come from Calculate.
        /// </summary>
        public void CalculateHarmonics(bool IsBinaryState)
        {
        }
        /// <summary>
        /// Not implemented 
        /// </summary>
        public void SummUpHarmonics()
        {

        }
        #endregion

        #region Private methods
        /// <summary>
        /// Zeroes every total and drops the twelve averaged summaries, so their initializers build
        /// fresh ones next time. The statistics stores are kept.
        /// </summary>
        private void InitializeParameters()
        {
            _ActivePower = 0;
            _ReactivePower = 0;
            _ApparentPower = 0;
            _PowerFactor = 0;
            _ActivePowerFundamental = 0;
            _ReactivePowerFundamental = 0;
            _ApparentPowerFundamental = 0;
            _PowerFactorFundamental = 0;
            _ActivePowerHarmonics = 0;
            _ReactivePowerHarmonics = 0;
            _ApparentPowerHarmonics = 0;
            _PowerFactorHarmonics = 0;

            _SummaryDataActivePower = null;
            _SummaryDataReactivePower = null;
            _SummaryDataApparentPower = null;
            _SummaryDataPowerFactor = null;

            _SummaryDataActivePowerFundamental = null;
            _SummaryDataReactivePowerFundamental = null;
            _SummaryDataApparentPowerFundamental = null;
            _SummaryDataPowerFactorFundamental = null;

            _SummaryDataHarmonicsActivePower = null;
            _SummaryDataHarmonicsReactivePower = null;
            _SummaryDataHarmonicsApparentPower = null;
            _SummaryDataHarmonicsPowerFactor = null;
        }

        /// <summary>
        /// Clears all sixteen flags, so Calculate does nothing and SummUp runs no statistics until
        /// quantities are registered again.
        /// </summary>
        private void InitializeNeeded()
        {
            // Summary Data
            _IsActivePowerNeeded = false;
            _IsReactivePowerNeeded = false;
            _IsApparentPowerNeeded = false;
            _IsPowerFactorNeeded = false;

            _IsActivePowerFundamentalNeeded = false;
            _IsReactivePowerFundamentalNeeded = false;
            _IsApparentPowerFundamentalNeeded = false;
            _IsPowerFactorFundamentalNeeded = false;

            _IsHarmonicsActivePowerNeeded = false;
            _IsHarmonicsReactivePowerNeeded = false;
            _IsHarmonicsApparentPowerNeeded = false;
            _IsHarmonicsPowerFactorNeeded = false;

            _IsActivePowerStatisticsNeeded = false;
            _IsReactivePowerStatisticsNeeded = false;
            _IsApparentPowerStatisticsNeeded = false;
            _IsPowerFactorStatisticsNeeded = false;
        }
        /// <summary>
        /// Unbinds the phases and drops the callback set entirely. InitializeData must run before
        /// any initializer, NextCycle or SummUp, because those use _P1 and the set.
        /// </summary>
        private void InitializeInternalMembers()
        {
            _isNotRightTopology = false;
            _Delegetas = null;
            _CurrentCycle = 0;
            _P1 = null;
            _P2 = null;
            _P3 = null;
        }
        #endregion

        #region Public  methods
        /// <summary>
        /// Returns the object to an unbound state and marks it initialized. Phase switches set
        /// earlier on the former phase objects are left as they were.
        /// </summary>
        public virtual void Reset()
        {
            InitializeParameters();
            InitializeInternalMembers();

            InitializeNeeded();
            _IsInitialized = true;
        }

        /// <summary>
        /// Rebinds the phases, resets the counter to zero and starts a new empty callback set, as
        /// the three-phase constructor does. Needed flags and summary objects are kept. Since
        /// initializers add callbacks only when they create a summary, summaries that already exist
        /// get callbacks again only after Reset has cleared them.
        /// </summary>
        public void InitializeData(SignalDataPower P1, SignalDataPower P2, SignalDataPower P3)
        {
            _P1 = P1;
            _P2 = P2;
            _P3 = P3;
            _CurrentCycle = 0;
            _isNotRightTopology = false;
            _Delegetas = new HashSet<delegate_SummUp>();
            _IsInitialized = false;
        }

        /// <summary>
        /// Initialization with only one phase - this option called if the other phases invalid channels
        /// </summary>
        /// <param name="P1"></param>
        public void InitializeData(SignalDataPower P1)
        {
            _P1 = P1;
            _P2 = P1;
            _P3 = P1;
            _CurrentCycle = 0;
            _isNotRightTopology = true;
            _Delegetas = new HashSet<delegate_SummUp>();
            _IsInitialized = false;
        }
        #endregion

        /// <summary>
        /// True from Reset until the next constructor or InitializeData call.
        /// </summary>
        public bool IsInitialized
        {
            get { return _IsInitialized; }
        }
    }
}
