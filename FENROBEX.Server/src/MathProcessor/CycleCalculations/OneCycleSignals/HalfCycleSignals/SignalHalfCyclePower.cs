/*
 * Computes active, reactive and apparent power, power factor and true power factor for one cycle,
 * and, when a following cycle is supplied, a second value for the half-cycle step between the two.
 * Callers use the six-argument constructor, then CheckParameters to store the options and set
 * per-group flags, optionally SetNextSignal, then Calculate. Calculate takes one of three paths:
 * current cycle only (no next cycle, or cycles flagged equal); a combined half-cycle waveform
 * computed directly; or a frequency-weighted blend of both cycles' results. Each result array
 * holds the current cycle's value at index 0 and, when present, the half-cycle value at index 1.
 */
using System;
using System.Threading;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.Structures;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils;

namespace FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals
{
    /// <summary>
    /// Result holder driven through ICycleSignal; every output is null until Calculate fills the
    /// groups whose flags CheckParameters set.
    /// </summary>
    public class SignalHalfCyclePower : ICycleSignal
    {
        /// <summary>
        /// Set only by CheckParameters; while it is null or DoCalculation is not true, Calculate
        /// returns without computing anything.
        /// </summary>
        private CalculateParameters _params;
        private readonly bool _forceHalfCycleWaveformCalc;
        private readonly long _startTimeRequest;
        private readonly long _requestEndTime;
        private readonly bool _calcSyncWave;
        private readonly bool _isForceHalfCycleWaveformCalc;
        /// <summary>
        /// Power calculator over the current cycle's virtual channels; only the six-argument
        /// constructor creates it, and CheckParameters and every calculation path dereference it.
        /// </summary>
        private readonly SignalCyclePower _signal;
        /// <summary>
        /// Calculator for the following cycle; when it is null, Calculate takes the
        /// current-cycle-only path.
        /// </summary>
        private SignalCyclePower _nextSignal;
        /// <summary>
        /// Combined calculator built lazily by BuildHalfCycleSignal from the current and next cycle
        /// channels, then reused.
        /// </summary>
        private SignalCyclePower _halfCycleSignal;
        private SignalCycleVirtualChannelWithFreqAndTime _nextVoltageSignal, _nextCurrentSignal;
        private PowerSignalHarmonicsStruct _nextHarmonicsStruct;
        /// <summary>
        /// When true, Calculate ignores the next cycle and reports only the current cycle's values.
        /// </summary>
        private bool _equalSignals;
        private bool _isBinaryResulotion;
        private bool _isLastCycleInLastDataObject, _isFirstCycleInFirstDataObject;
        /// <summary>
        /// Set after a two-cycle path completes, so later Calculate calls do nothing; the
        /// current-cycle-only path returns before setting it.
        /// </summary>
        private bool _isHalfCycleCalculated;
        private float[] _halfCycleVoltageWaveSync;
        private float[] _halfCycleCurrentWaveSync;

        public SignalCycleVirtualChannelWithFreqAndTime VoltageSignal { get; }

        public SignalCycleVirtualChannelWithFreqAndTime CurrentSignal { get; }

        public PowerSignalHarmonicsStruct HarmonicsStruct { get; }

        public bool IsEqualSignals => _equalSignals;

        /// <summary>
        /// Index 0 holds the current cycle's value; index 1, when present, holds the half-cycle
        /// value from either the combined waveform or the weighted blend.
        /// </summary>
        public double[] ActivePowerValue { get; private set; } = null;

        public double[] ActivePowerFundamentalValue { get; private set; } = null;

        public double[] ActivePowerHarmonicsValue { get; private set; } = null;

        /// <summary>
        /// One inner array per harmonic position; an inner array holds one value when only one
        /// cycle had that position, otherwise two.
        /// </summary>
        public double[][] ActivePowerPerHarmonicValue { get; private set; } = null;

        public double[] ReactivePowerValue { get; private set; } = null;

        public double[] ReactivePowerFundamentalValue { get; private set; } = null;

        public double[] ReactivePowerHarmonicsValue { get; private set; } = null;

        public double[][] ReactivePowerPerHarmonicValue { get; private set; } = null;

        public double[] ApparentPowerValue { get; private set; } = null;

        public double[] ApparentPowerFundamentalValue { get; private set; } = null;

        public double[] ApparentPowerHarmonicsValue { get; private set; } = null;

        public double[][] ApparentPowerPerHarmonicValue { get; private set; } = null;

        public double[] PowerFactorValue { get; private set; } = null;

        public double[] PowerFactorTrueValue { get; private set; } = null;

        public double[] PowerFactorFundamentalValue { get; private set; } = null;

        public double[] PowerFactorHarmonicsValue { get; private set; } = null;

        public double[][] PowerFactorPerHarmonicValue { get; private set; } = null;
        /// <summary>
        /// Serializes Calculate so the flags and result properties are not filled by two threads at
        /// once.
        /// </summary>
        private readonly object _calcLock = new object();
        /// <summary>
        /// Group flags set by CheckParameters and cleared once their group is filled, so a repeat
        /// Calculate skips groups already done.
        /// </summary>
        private bool _isCalcActPwr;
        private bool _isCalcReactPwr;
        private bool _isCalcAppPwr;
        private bool _isCalcPwrFactor;
        private bool _isCalcPwrFactorTrue;

        public SignalHalfCyclePower()
        {
        }

        /// <summary>
        /// Wraps the two channels' underlying virtual channels in a power calculator; the
        /// time-range arguments are stored but no calculation path here reads them.
        /// </summary>
        public SignalHalfCyclePower(
            SignalCycleVirtualChannelWithFreqAndTime voltageSignal,
            SignalCycleVirtualChannelWithFreqAndTime currentSignal,
            PowerSignalHarmonicsStruct harmonicsStruct, bool forceHalfCycleWaveformCalc,
            long startTimeRequest,
            long requestEndTime)
        {
            // Only the inner virtual channels go to the calculator; the outer wrappers are kept
            // separately because the weighted path reads the voltage frequency from them.
            _signal = new SignalCyclePower(voltageSignal.SignalCycleWithFreq.SignalCycleVirtualChannel,
                currentSignal.SignalCycleWithFreq.SignalCycleVirtualChannel, harmonicsStruct);
            VoltageSignal = voltageSignal;
            CurrentSignal = currentSignal;
            HarmonicsStruct = harmonicsStruct;
            _forceHalfCycleWaveformCalc = forceHalfCycleWaveformCalc;
            _startTimeRequest = startTimeRequest;
            _requestEndTime = requestEndTime;
        }


        /// <summary>
        /// Attaches the following cycle and decides the path Calculate will take; call it after
        /// CheckParameters, because it passes the current _params to the new calculator.
        /// </summary>
        public void SetNextSignal(SignalCycleVirtualChannelWithFreqAndTime nextVoltageSignal,
            SignalCycleVirtualChannelWithFreqAndTime nextCurrentSignal,
            PowerSignalHarmonicsStruct nextHarmonicsStruct, bool isNewSignalEqualToPrevCycle)
        {
            _nextSignal = new SignalCyclePower(nextVoltageSignal.SignalCycleWithFreq.SignalCycleVirtualChannel,
                nextCurrentSignal.SignalCycleWithFreq.SignalCycleVirtualChannel, nextHarmonicsStruct);
            // With _params still null at this point, the next calculator would receive null
            // parameters.
            _nextSignal.CheckParameters(_params);
            _nextVoltageSignal = nextVoltageSignal;
            _nextCurrentSignal = nextCurrentSignal;
            _nextHarmonicsStruct = nextHarmonicsStruct;
            // A true flag makes Calculate fall back to the current cycle only, even though the
            // next cycle is stored.
            _equalSignals = isNewSignalEqualToPrevCycle;
        }

        /// <summary>
        /// Runs at most one two-cycle calculation per instance; the chosen path fills only the
        /// groups whose flags are still set.
        /// </summary>
        public void Calculate()
        {
            if (_params == null || _params.DoCalculation != true)
                return;
            lock (_calcLock)
            {
                if (!_isHalfCycleCalculated)
                {
                    // On this path _isHalfCycleCalculated stays false, so a later call runs
                    // CalculateAllAndHarmonics again but skips groups whose flags were already
                    // cleared.
                    if (_nextSignal == null || _equalSignals)
                    {
                        CalculateFirstSignalOnly();
                        return;
                    }

                    // The waveform path needs the combined signal built first; the average path
                    // only needs both cycles' own results.
                    var isNeedToCalculateWaveform = CheckIfNeedToCalculateHalfCycleWaveform();
                    if (isNeedToCalculateWaveform)
                    {
                        BuildHalfCycleSignal();
                        CalculateWithWaveform();
                    }
                    else
                    {
                        CalculateWithAvgNotLastCycle();
                    }

                    _isHalfCycleCalculated = true;
                }
            }

            // Full fence after the lock so result properties written inside it are visible to
            // threads that read them after Calculate returns.
            Thread.MemoryBarrier();
        }

        /// <summary>
        /// Builds the combined voltage and current channels from the current and next cycles
        /// through HalfCycleUtils, and builds a fresh harmonics structure from their combined cycle
        /// data rather than reusing either cycle's structure.
        /// </summary>
        private void BuildHalfCycleSignal()
        {
            if (_halfCycleSignal == null)
            {
                var voltageSignal = HalfCycleUtils.BuildHalfCycleSignal(_signal.VoltageSignal, _nextSignal.VoltageSignal);
                var currentSignal = HalfCycleUtils.BuildHalfCycleSignal(_signal.CurrentSignal, _nextSignal.CurrentSignal);
                var harmonicsStruct =
                    new PowerSignalHarmonicsStruct(voltageSignal.CycleData, currentSignal.CycleData);
                _halfCycleSignal = new SignalCyclePower(voltageSignal, currentSignal, harmonicsStruct);
                // The combined calculator receives the same options as the others, so it computes
                // the same groups.
                _halfCycleSignal.CheckParameters(_params);
            }
        }

        /// <summary>
        /// Returns true if HalfCycleUtils asks for a combined waveform on voltage or on current, or
        /// if the two cycles' harmonics structures differ; any one of the three is enough.
        /// </summary>
        private bool CheckIfNeedToCalculateHalfCycleWaveform()
        {
            // The force flag and the DC-in-RMS option are passed through, so HalfCycleUtils can
            // require the waveform path whatever the two cycles contain.
            var voltHalfWaveform = HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.VoltageSignal,
                _nextSignal.VoltageSignal, _forceHalfCycleWaveformCalc, _params.IncludeDCInRMS);
            var currHalfWaveform = HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.CurrentSignal,
                _nextSignal.CurrentSignal, _forceHalfCycleWaveformCalc, _params.IncludeDCInRMS);
            // Differing harmonics structures mean per-harmonic results from the two cycles cannot
            // simply be blended, so the combined waveform is used instead.
            var harmHalfWaveform = !HarmonicsStruct.Equals(_nextHarmonicsStruct);
            return currHalfWaveform || voltHalfWaveform || harmHalfWaveform;
        }

        /// <summary>
        /// Computes both cycles independently, then stores each value as [current value, weighted
        /// value], where the weighted value comes from HalfCycleUtils.CalcWightedHalfCycleValue
        /// using both cycles' voltage frequencies.
        /// </summary>
        private void CalculateWithAvgNotLastCycle()
        {
            // Frequencies come from the voltage wrappers, not the current ones; both cycles use
            // the voltage frequency as the weight for every group.
            var voltFreq = VoltageSignal.SignalCycleWithFreq.Frequency;
            var nextVoltFreq = _nextVoltageSignal.SignalCycleWithFreq.Frequency;
            _signal.CalculateAllAndHarmonics();
            _nextSignal.CalculateAllAndHarmonics();

            if (_isCalcActPwr)
            {
                ActivePowerValue = CalculateWeightedValue(_signal.ActivePowerValue, _nextSignal.ActivePowerValue, voltFreq,
                    nextVoltFreq);
                ActivePowerFundamentalValue = CalculateWeightedValue(_signal.ActivePowerFundamentalValue,
                    _nextSignal.ActivePowerFundamentalValue, voltFreq, nextVoltFreq);
                ActivePowerHarmonicsValue = CalculateWeightedValue(_signal.ActivePowerHarmonicsValue,
                    _nextSignal.ActivePowerHarmonicsValue, voltFreq, nextVoltFreq);
                // Per-harmonic values are paired by position; the harmonic orders from the second
                // call overwrite the first and are not used, so both cycles are assumed to list
                // harmonics in the same order.
                if (_params.DoHarmonicsActivePower)
                {
                    _signal.GetAllHarmonicsActivePowerValue(out var harmOrder, out var harmVal1);
                    _nextSignal.GetAllHarmonicsActivePowerValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ActivePowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        // When one cycle reports more harmonics, the extra positions hold a single
                        // value that is copied unweighted; with 3 and 5 harmonics, positions 3 and
                        // 4 carry the longer cycle's value only.
                        if (harmVals[index].Length == 1)
                        {
                            ActivePowerPerHarmonicValue[index] = harmVals[index];
                        }
                        else
                        {
                            ActivePowerPerHarmonicValue[index] = CalculateWeightedValue(harmVals[index][0],
                                harmVals[index][1], voltFreq, nextVoltFreq);
                        }
                    }
                }

                // Clearing the flag stops a repeat call from recomputing this group.
                _isCalcActPwr = false;
            }

            // Same pattern as the active group: totals, fundamental and harmonic parts blended,
            // then the optional per-harmonic breakdown.
            if (_isCalcReactPwr)
            {
                ReactivePowerValue = CalculateWeightedValue(_signal.ReactivePowerValue, _nextSignal.ReactivePowerValue,
                    voltFreq, nextVoltFreq);
                ReactivePowerFundamentalValue = CalculateWeightedValue(_signal.ReactivePowerFundamentalValue,
                    _nextSignal.ReactivePowerFundamentalValue, voltFreq, nextVoltFreq);
                ReactivePowerHarmonicsValue = CalculateWeightedValue(_signal.ReactivePowerHarmonicsValue,
                    _nextSignal.ReactivePowerHarmonicsValue, voltFreq, nextVoltFreq);
                if (_params.DoHarmonicsReactivePower)
                {
                    _signal.GetAllHarmonicsReactivePowerValue(out var harmOrder, out var harmVal1);
                    _nextSignal.GetAllHarmonicsReactivePowerValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ReactivePowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        if (harmVals[index].Length == 1)
                        {
                            ReactivePowerPerHarmonicValue[index] = harmVals[index];
                        }
                        else
                        {
                            ReactivePowerPerHarmonicValue[index] = CalculateWeightedValue(harmVals[index][0],
                                harmVals[index][1], voltFreq, nextVoltFreq);
                        }
                    }
                }

                _isCalcReactPwr = false;
            }

            // Apparent power follows the same blending and per-harmonic pairing as the groups
            // above.
            if (_isCalcAppPwr)
            {
                ApparentPowerValue = CalculateWeightedValue(_signal.ApparentPowerValue, _nextSignal.ApparentPowerValue,
                    voltFreq, nextVoltFreq);
                ApparentPowerFundamentalValue = CalculateWeightedValue(_signal.ApparentPowerFundamentalValue,
                    _nextSignal.ApparentPowerFundamentalValue, voltFreq, nextVoltFreq);
                ApparentPowerHarmonicsValue = CalculateWeightedValue(_signal.ApparentPowerHarmonicsValue,
                    _nextSignal.ApparentPowerHarmonicsValue, voltFreq, nextVoltFreq);
                if (_params.DoHarmonicsApparentPower)
                {
                    _signal.GetAllHarmonicsApparentPowerValue(out var harmOrder, out var harmVal1);
                    _nextSignal.GetAllHarmonicsApparentPowerValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ApparentPowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        if (harmVals[index].Length == 1)
                        {
                            ApparentPowerPerHarmonicValue[index] = harmVals[index];
                        }
                        else
                        {
                            ApparentPowerPerHarmonicValue[index] = CalculateWeightedValue(harmVals[index][0],
                                harmVals[index][1], voltFreq, nextVoltFreq);
                        }
                    }
                }

                _isCalcAppPwr = false;
            }

            // Power factor values are blended with the same frequency weighting as the power
            // values, rather than derived from the blended powers.
            if (_isCalcPwrFactor)
            {
                PowerFactorValue = CalculateWeightedValue(_signal.PowerFactorValue, _nextSignal.PowerFactorValue,
                    voltFreq, nextVoltFreq);
                PowerFactorFundamentalValue = CalculateWeightedValue(_signal.PowerFactorFundamentalValue,
                    _nextSignal.PowerFactorFundamentalValue, voltFreq, nextVoltFreq);
                PowerFactorHarmonicsValue = CalculateWeightedValue(_signal.PowerFactorHarmonicsValue,
                    _nextSignal.PowerFactorHarmonicsValue, voltFreq, nextVoltFreq);
                if (_params.DoHarmonicsPowerFactor)
                {
                    _signal.GetAllHarmonicsPowerFactorValue(out var harmOrder, out var harmVal1);
                    _nextSignal.GetAllHarmonicsPowerFactorValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    PowerFactorPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        if (harmVals[index].Length == 1)
                        {
                            PowerFactorPerHarmonicValue[index] = harmVals[index];
                        }
                        else
                        {
                            PowerFactorPerHarmonicValue[index] =
                                CalculateWeightedValue(harmVals[index][0], harmVals[index][1], voltFreq, nextVoltFreq);
                        }
                    }
                }

                _isCalcPwrFactor = false;
            }

            // True power factor has no fundamental, harmonic or per-harmonic parts, so only the
            // single total is blended.
            if (_isCalcPwrFactorTrue)
            {
                PowerFactorTrueValue = CalculateWeightedValue(_signal.PowerFactorTrueValue, _nextSignal.PowerFactorTrueValue,
                    voltFreq, nextVoltFreq);
                _isCalcPwrFactorTrue = false;
            }
        }

        /// <summary>
        /// Returns a two-element array: the first value unchanged, then the weighted combination.
        /// The pair always keeps this order, matching index 0 as the current cycle.
        /// </summary>
        private static double[] CalculateWeightedValue(double firstValue, double secondValue, double firstFreq, double secondFreq)
        {
            return new[]
            {
                firstValue,
                HalfCycleUtils.CalcWightedHalfCycleValue(firstValue, secondValue, firstFreq, secondFreq)
            };
        }

        /// <summary>
        /// Fills each result from the current calculator and the combined half-cycle calculator
        /// directly; nothing is weighted here because the combined signal already spans the
        /// half-cycle.
        /// </summary>
        private void CalculateWithWaveform()
        {
            _signal.CalculateAllAndHarmonics();
            _halfCycleSignal.CalculateAllAndHarmonics();

            if (_isCalcActPwr)
            {
                ActivePowerValue = new[] {_signal.ActivePowerValue, _halfCycleSignal.ActivePowerValue};
                ActivePowerFundamentalValue = new[]
                    {_signal.ActivePowerFundamentalValue, _halfCycleSignal.ActivePowerFundamentalValue};
                ActivePowerHarmonicsValue = new[]
                    {_signal.ActivePowerHarmonicsValue, _halfCycleSignal.ActivePowerHarmonicsValue};
                if (_params.DoHarmonicsActivePower)
                {
                    _signal.GetAllHarmonicsActivePowerValue(out var harmOrder, out var harmVal1);
                    _halfCycleSignal.GetAllHarmonicsActivePowerValue(out harmOrder, out var harmVal2);
                    // Entries from CombineArrays are stored as they are, so a position present in
                    // only one calculator keeps a single value.
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ActivePowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        ActivePowerPerHarmonicValue[index] = harmVals[index];
                    }
                }
                _isCalcActPwr = false;
            }

            // Same pairing for reactive power: current cycle first, combined half-cycle second.
            if (_isCalcReactPwr)
            {
                ReactivePowerValue = new[]
                    {_signal.ReactivePowerValue, _halfCycleSignal.ReactivePowerValue};
                ReactivePowerFundamentalValue = new[]
                {
                    _signal.ReactivePowerFundamentalValue, _halfCycleSignal.ReactivePowerFundamentalValue
                };
                ReactivePowerHarmonicsValue = new[]
                {
                    _signal.ReactivePowerHarmonicsValue, _halfCycleSignal.ReactivePowerHarmonicsValue
                };
                if (_params.DoHarmonicsReactivePower)
                {
                    _signal.GetAllHarmonicsReactivePowerValue(out var harmOrder, out var harmVal1);
                    _halfCycleSignal.GetAllHarmonicsReactivePowerValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ReactivePowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        ReactivePowerPerHarmonicValue[index] = harmVals[index];
                    }
                }
                _isCalcReactPwr = false;
            }

            // Apparent power values are paired the same way from the two calculators.
            if (_isCalcAppPwr)
            {
                ApparentPowerValue = new[]
                    {_signal.ApparentPowerValue, _halfCycleSignal.ApparentPowerValue};
                ApparentPowerFundamentalValue = new[]
                {
                    _signal.ApparentPowerFundamentalValue, _halfCycleSignal.ApparentPowerFundamentalValue
                };
                ApparentPowerHarmonicsValue = new[]
                {
                    _signal.ApparentPowerHarmonicsValue, _halfCycleSignal.ApparentPowerHarmonicsValue
                };
                if (_params.DoHarmonicsApparentPower)
                {
                    _signal.GetAllHarmonicsApparentPowerValue(out var harmOrder, out var harmVal1);
                    _halfCycleSignal.GetAllHarmonicsApparentPowerValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    ApparentPowerPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        ApparentPowerPerHarmonicValue[index] = harmVals[index];
                    }
                }
                _isCalcAppPwr = false;
            }

            // Power factor values come straight from each calculator, not recomputed from the
            // paired powers.
            if (_isCalcPwrFactor)
            {
                PowerFactorValue = new[]
                    {_signal.PowerFactorValue, _halfCycleSignal.PowerFactorValue};
                PowerFactorFundamentalValue = new[]
                {
                    _signal.PowerFactorFundamentalValue, _halfCycleSignal.PowerFactorFundamentalValue
                };
                PowerFactorHarmonicsValue = new[]
                {
                    _signal.PowerFactorHarmonicsValue, _halfCycleSignal.PowerFactorHarmonicsValue
                };
                if (_params.DoHarmonicsPowerFactor)
                {
                    _signal.GetAllHarmonicsPowerFactorValue(out var harmOrder, out var harmVal1);
                    _halfCycleSignal.GetAllHarmonicsPowerFactorValue(out harmOrder, out var harmVal2);
                    var harmVals = CombineArrays(harmVal1, harmVal2);
                    PowerFactorPerHarmonicValue = new double[harmVals.Length][];
                    for (var index = 0; index < harmVals.Length; index++)
                    {
                        PowerFactorPerHarmonicValue[index] = harmVals[index];
                    }
                }
                _isCalcPwrFactor = false;
            }

            // Only the total true power factor is paired; it has no harmonic breakdown.
            if (_isCalcPwrFactorTrue)
            {
                PowerFactorTrueValue = new[]
                    {_signal.PowerFactorTrueValue, _halfCycleSignal.PowerFactorTrueValue};
                _isCalcPwrFactorTrue = false;
            }
        }

        /// <summary>
        /// Used when no usable next cycle exists; every result becomes a one-element array holding
        /// the current cycle's value, so readers must not expect index 1.
        /// </summary>
        private void CalculateFirstSignalOnly()
        {
            _signal.CalculateAllAndHarmonics();
            if (_isCalcActPwr)
            {
                ActivePowerValue = new[] {_signal.ActivePowerValue};
                ActivePowerFundamentalValue = new[] {_signal.ActivePowerFundamentalValue};
                ActivePowerHarmonicsValue = new[] {_signal.ActivePowerHarmonicsValue};
                if (_params.DoHarmonicsActivePower)
                {
                    _signal.GetAllHarmonicsActivePowerValue(out var harmOrder, out var harmVals);
                    // Sized by the harmonic order count and indexed into the values array, so the
                    // two arrays are expected to be the same length.
                    ActivePowerPerHarmonicValue = new double[harmOrder.Length][];
                    for (var index = 0; index < harmOrder.Length; index++)
                    {
                        ActivePowerPerHarmonicValue[index] = new[] {harmVals[index]};
                    }
                }

                _isCalcActPwr = false;
            }

            if (_isCalcReactPwr)
            {
                ReactivePowerValue = new[] {_signal.ReactivePowerValue};
                ReactivePowerFundamentalValue = new[] {_signal.ReactivePowerFundamentalValue};
                ReactivePowerHarmonicsValue = new[] {_signal.ReactivePowerHarmonicsValue};
                if (_params.DoHarmonicsReactivePower)
                {
                    _signal.GetAllHarmonicsReactivePowerValue(out var harmOrder, out var harmVals);
                    ReactivePowerPerHarmonicValue = new double[harmOrder.Length][];
                    for (var index = 0; index < harmOrder.Length; index++)
                    {
                        ReactivePowerPerHarmonicValue[index] = new[] {harmVals[index]};
                    }
                }

                _isCalcReactPwr = false;
            }

            if (_isCalcAppPwr)
            {
                ApparentPowerValue = new[] {_signal.ApparentPowerValue};
                ApparentPowerFundamentalValue = new[] {_signal.ApparentPowerFundamentalValue};
                ApparentPowerHarmonicsValue = new[] {_signal.ApparentPowerHarmonicsValue};
                if (_params.DoHarmonicsApparentPower)
                {
                    _signal.GetAllHarmonicsApparentPowerValue(out var harmOrder, out var harmVals);
                    ApparentPowerPerHarmonicValue = new double[harmOrder.Length][];
                    for (var index = 0; index < harmOrder.Length; index++)
                    {
                        ApparentPowerPerHarmonicValue[index] = new[] {harmVals[index]};
                    }
                }
                _isCalcAppPwr = false;
            }

            if (_isCalcPwrFactor)
            {
                PowerFactorValue = new[] {_signal.PowerFactorValue};
                PowerFactorFundamentalValue = new[] {_signal.PowerFactorFundamentalValue};
                PowerFactorHarmonicsValue = new[] {_signal.PowerFactorHarmonicsValue};
                if (_params.DoHarmonicsPowerFactor)
                {
                    _signal.GetAllHarmonicsPowerFactorValue(out var harmOrder, out var harmVals);
                    PowerFactorPerHarmonicValue = new double[harmOrder.Length][];
                    for (var index = 0; index < harmOrder.Length; index++)
                    {
                        PowerFactorPerHarmonicValue[index] = new[] {harmVals[index]};
                    }
                }

                _isCalcPwrFactor = false;
            }

            if (_isCalcPwrFactorTrue)
            {
                PowerFactorTrueValue = new[] {_signal.PowerFactorTrueValue};
                _isCalcPwrFactorTrue = false;
            }
        }

        /// <summary>
        /// Stores the options, passes them to the current calculator, and derives the group flags;
        /// it must run before Calculate and SetNextSignal.
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            _params = parameters;
            _signal.CheckParameters(parameters);
            // Power factor is computed first because the three power groups below include its
            // flag.
            _isCalcPwrFactor = _params.DoPowerFactor || _params.DoPowerFactorHarmonics ||
                               _params.DoPowerFactorFundamental || _params.DoHarmonicsPowerFactor;
            // Including the power factor flag makes the active, reactive and apparent groups fill
            // whenever any power factor output is requested.
            _isCalcActPwr = _params.DoActivePower || _params.DoActivePowerHarmonics ||
                            _params.DoActivePowerFundamental || _params.DoHarmonicsActivePower || _isCalcPwrFactor;
            _isCalcReactPwr = _params.DoReactivePower || _params.DoReactivePowerHarmonics ||
                              _params.DoReactivePowerFundamental || _params.DoHarmonicsReactivePower || _isCalcPwrFactor;
            _isCalcAppPwr = _params.DoApparentPower || _params.DoApparentPowerHarmonics ||
                            _params.DoApparentPowerFundamental || _params.DoHarmonicsApparentPower || _isCalcPwrFactor;
            // True power factor depends only on its own option and does not pull in the other
            // groups.
            _isCalcPwrFactorTrue = _params.DoPowerFactorTrue;
        }

        public bool IsCalcFlicker { get; set; }
        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject,
            bool isBinary)
        {
            _isLastCycleInLastDataObject = isLastCycleInLastDataObject;
            _isFirstCycleInFirstDataObject = isFirstCycleInFirstDataObject;
            _isBinaryResulotion = isBinary;
        }

        /// <summary>
        /// Re-derives the group flags from the stored options and clears the active, reactive,
        /// apparent and power factor results; _isHalfCycleCalculated is left as it is.
        /// </summary>
        public void ResetClaculationsOfFollowSignal()
        {
            CheckParameters(_params);
            // The null-conditional covers the case where no next cycle was attached.
            _nextSignal?.CheckParameters(_params);
            ActivePowerValue = null;
            ActivePowerHarmonicsValue = null;
            ActivePowerFundamentalValue = null;
            ActivePowerPerHarmonicValue = null;
            ReactivePowerValue = null;
            ReactivePowerHarmonicsValue = null;
            ReactivePowerFundamentalValue = null;
            ReactivePowerPerHarmonicValue = null;
            ApparentPowerValue = null;
            ApparentPowerHarmonicsValue = null;
            ApparentPowerFundamentalValue = null;
            ApparentPowerPerHarmonicValue = null;
            PowerFactorValue = null;
            PowerFactorHarmonicsValue = null;
            PowerFactorFundamentalValue = null;
            PowerFactorPerHarmonicValue = null;
        }

        public void InitTimes(long startTime, long endTime)
        {
            
        }
    
        /// <summary>
        /// Pairs two arrays by position into a jagged array whose length is the longer one; past
        /// the shorter array's end each entry has one element. Example: first [a, b, c] and second
        /// [x] give [[a, x], [b], [c]]; two empty arrays give an empty result.
        /// </summary>
        private static double[][] CombineArrays(double[] first, double[] second)
        {
            double[][] ret = new double[Math.Max(first.Length, second.Length)][];
            // These are non-generic enumerators, so Current is an object, and each value is cast
            // back to double.
            var first1 = first.GetEnumerator();
            var second1 = second.GetEnumerator();
            int i = 0;
            // Each enumerator is advanced once before the loop and both are advanced together at
            // its end, keeping the two positions in step.
            var b2 = second1.MoveNext();
            for (var b1 = first1.MoveNext(); b1 || b2;)
            {
                if (b1 && b2)
                {
                    ret[i] = new double[] {(double) first1.Current, (double) second1.Current};
                }
                else if (b1)
                {
                    ret[i] = new double[] {(double) first1.Current};
                }
                else if (b2)
                {
                    ret[i] = new double[] {(double) second1.Current};
                }
                else
                {
                    break;
                }
                
                b1 = first1.MoveNext();
                b2 = second1.MoveNext();
                i++;
            }

            return ret;
        }
    }
}
