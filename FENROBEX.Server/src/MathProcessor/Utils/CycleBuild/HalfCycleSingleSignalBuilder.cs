/*
 * Creates a new half-cycle signal each cycle from the current signal of its virtual channel
 * builder. The signal is checked against that signal's half-cycle parameters and added to the
 * cycle. Once the next cycle is built, SetFollowCycleSignal gives the previous cycle's half-cycle
 * object the new signal and the first/last/binary flags it needs to finish.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class HalfCycleSingleSignalBuilder : IBuilderHalfCycle
    {
        private SignalIdentifier _signalID;
        SignalCycleVirtualChannel _prevSignal;
        VirtualChannelSignalBuilder _virtualSignalBuilder;
        bool _forceHalfCycleWaveformCalc;

        /// <summary>
        /// Registered with the virtual builder so that builder can mark harmonic or frequency
        /// changes; InitNextCycle clears it each cycle.
        /// </summary>
        IsSignalChanged _isNewSignalChangedFromPrevCycle;
        SignalHalfCycle _currVirtualSignalCycle;

        long _requestEndTime;
        long _requestStartTime;
        bool _isTake2CycleForFrequencyToSync;

        public HalfCycleSingleSignalBuilder(SignalIdentifier signalID, VirtualChannelSignalBuilder virtualSignalBuilder,
                                            bool forceHalfCycleWaveformCalc, bool isTake2CycleForFrequencyToSync)
        {
            _signalID = signalID;
            _virtualSignalBuilder = virtualSignalBuilder;
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();
            // Added to the virtual builder's list in the constructor, so every instance stays
            // registered for the builder's lifetime.
            _virtualSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _forceHalfCycleWaveformCalc = forceHalfCycleWaveformCalc;
            _prevSignal = null;
            _isTake2CycleForFrequencyToSync = isTake2CycleForFrequencyToSync;
        }
        /// <summary>
        /// CycleBuilder calls this before each Build, so the window applies to the half-cycle
        /// created next.
        /// </summary>
        public void SetHalfCycleMembers(long requestStartTime, long requestEndTime)
        {
            _requestEndTime = requestEndTime;
            _requestStartTime = requestStartTime;
        }

        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }

        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)

        {
            // Unlike the frequency and physical builders, a new half-cycle object is created every
            // cycle with the current request window.
            _currVirtualSignalCycle = new SignalHalfCycle(_virtualSignalBuilder.CurrVirtualSignalCycle.Signal, _forceHalfCycleWaveformCalc, _requestStartTime, _requestEndTime, _isTake2CycleForFrequencyToSync);


            // Parameters are looked up per signal on every Build.
            CalculateParameters parameters = calculatedParametersCollections.HalfCycleSingleParameters[_signalID];
            _currVirtualSignalCycle.CheckParameters(parameters);

            newSignalsCycle.AddHalfCycleSingleSignal(_signalID, _currVirtualSignalCycle);

        }

        /// <summary>
        /// Runs after the new cycle's signals are built, so the virtual builder's current signal is
        /// the one that follows prevCycle.
        /// </summary>
        public void SetFollowCycleSignal(ref SignalsCycle prevCycle, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinaryResulotion)
        {
            SignalHalfCycle prevHalfChannelCycle;
            prevCycle.TryGetHalfCycleVoltageCurrentSignal(_signalID, out prevHalfChannelCycle);
            // Passes the following signal and whether it equals the previous one.
            prevHalfChannelCycle.SetNextSignale(_virtualSignalBuilder.CurrVirtualSignalCycle.Signal, _virtualSignalBuilder.CurrVirtualSignalCycle.IsEqualToPrevCycle);
            prevHalfChannelCycle.InitFlagsCycleInfo(isFirstCycleInFirstDataObject, isLastCycleInLastDataObject, isBinaryResulotion);
        }
    }
}
