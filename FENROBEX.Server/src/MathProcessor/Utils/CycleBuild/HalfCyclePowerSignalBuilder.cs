/*
 * Builds the half-cycle power signal of each cycle for one signal identifier, using one voltage
 * builder and one current virtual-channel builder. Build pairs the two builders' current cycle
 * signals with the power harmonics struct and the request window set by SetHalfCycleMembers. It
 * then checks the result against this signal's half-cycle power parameters and adds it to the new
 * cycle. SetFollowCycleSignal points the previous cycle's power signal forward to the current
 * voltage and current signals, and InitNextCycle clears the change flags it shares with both
 * source builders.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.Structures;
using FENROBEX.Server.MathProcessor.Data;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class HalfCyclePowerSignalBuilder : IBuilderHalfCycle
    {
        /// <summary>
        /// Request window passed into each new SignalHalfCyclePower; both stay 0 until
        /// SetHalfCycleMembers is called, so that call must come before Build.
        /// </summary>
        private long _requestStartTime, _requestEndtime;

        private readonly PowerSignalHarmonicsStruct _powerHarmonicStruct;
        private readonly VirtualChannelSignalBuilder _voltageSignalBuilder;
        private readonly VirtualChannelSignalBuilder _currentSignalBuilder;
        private readonly SignalIdentifier _signalId;
        /// <summary>
        /// One flag object, added to the IsChangedList of both the voltage and the current builder
        /// in the constructor, so all three builders hold the same instance that InitNextCycle
        /// resets.
        /// </summary>
        private readonly IsSignalChanged _isNewSignalChangedFromPrevCycle;
        private readonly bool _forceHalfCycleWavefromCalc;

        public SignalHalfCyclePower CurrentHalfCycle { get; private set; }
        /// <summary>
        /// Supplied by the caller rather than created here; HalfCyclePowerSignalTripleBuilder adds
        /// its own flag object to this list, so the list is shared with whoever passed it in.
        /// </summary>
        public List<IsSignalChanged> IsChangedList { get; private set; }

        public HalfCyclePowerSignalBuilder(SignalIdentifier signalID, PowerSignalHarmonicsStruct powerHarmonicStruct, VirtualChannelSignalBuilder voltageSignalBuilder, VirtualChannelSignalBuilder currentSignalBuilder, List<IsSignalChanged> isChangedList, bool forceHalfCycleWavefromCalc)
        {
            _signalId = signalID;
            _powerHarmonicStruct = powerHarmonicStruct;
            _voltageSignalBuilder = voltageSignalBuilder;
            _currentSignalBuilder = currentSignalBuilder;
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();
            _voltageSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _currentSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            IsChangedList = isChangedList;
            _forceHalfCycleWavefromCalc = forceHalfCycleWavefromCalc;
        }

        public void Build(FENROBEX.Server.MathProcessor.Data.CalculatedParametersCollections calculatedParametersCollections, ref FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.SignalsCycle newSignalsCycle)
        {
            // Reads CurrVirtualSignalCycle from both source builders, so those builders must have
            // built the current cycle before this runs.
            CurrentHalfCycle = new SignalHalfCyclePower(_voltageSignalBuilder.CurrVirtualSignalCycle.Signal, _currentSignalBuilder.CurrVirtualSignalCycle.Signal, _powerHarmonicStruct,
                _forceHalfCycleWavefromCalc, _requestStartTime, _requestEndtime);

            // The dictionary indexer throws KeyNotFoundException when no half-cycle power
            // parameters were registered for this signal id.
            FENROBEX.Server.MathProcessor.Data.CalculateParameters mathPowerParameterfromDefineCollection = calculatedParametersCollections.HalfCyclePowerParameters[_signalId];
            CurrentHalfCycle.CheckParameters(mathPowerParameterfromDefineCollection);

            newSignalsCycle.AddHalfCyclePowerSignal(_signalId, CurrentHalfCycle);
        }

        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }

        public void SetFollowCycleSignal(ref FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.SignalsCycle prevCycle, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinaryResulotion)
        {
            // The previous cycle's power signal is updated in place, so it points forward to this
            // cycle's voltage and current signals.
            prevCycle.TryGetHalfCyclePowerSignal(_signalId, out SignalHalfCyclePower prevSignalPower);

            // True only when both the voltage cycle and the current cycle equal their previous
            // ones; a changed current cycle with an unchanged voltage cycle gives false.
            bool isHarmonicsAreNotChanged = _voltageSignalBuilder.CurrVirtualSignalCycle.IsEqualToPrevCycle
                && _currentSignalBuilder.CurrVirtualSignalCycle.IsEqualToPrevCycle;

            prevSignalPower.SetNextSignal(_voltageSignalBuilder.CurrVirtualSignalCycle.Signal, _currentSignalBuilder.CurrVirtualSignalCycle.Signal, _powerHarmonicStruct, isHarmonicsAreNotChanged);
            prevSignalPower.InitFlagsCycleInfo(isFirstCycleInFirstDataObject, isLastCycleInLastDataObject, isBinaryResulotion);
        }

        public void SetHalfCycleMembers(long requestStartTime, long requestEndTime)
        {
            _requestStartTime = requestStartTime;
            _requestEndtime = requestEndTime;
        }
    }
}
