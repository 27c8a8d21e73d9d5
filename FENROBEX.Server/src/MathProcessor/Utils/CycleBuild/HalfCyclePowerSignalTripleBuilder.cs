/*
 * Combines three single-phase half-cycle power builders into one three-phase half-cycle power
 * signal per cycle. Build reads each phase builder's CurrentHalfCycle, so all three phase builders
 * must run their Build first in the same cycle. The combined signal is checked against the triple
 * parameters for this signal id and added to the new cycle. SetFollowCycleSignal points the
 * previous cycle's triple signal forward to the three current half-cycles. The constructor puts
 * one change-flag object into the IsChangedList of every phase builder, and InitNextCycle clears
 * that object.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class HalfCyclePowerSignalTripleBuilder : IBuilderHalfCycle
    {
        private readonly SignalIdentifier _signalId;

        /// <summary>
        /// A single instance shared with all three phase builders through their IsChangedList.
        /// </summary>
        private readonly FENROBEX.Data.MathProcessor.IsSignalChanged _isNewSignalChangedFromPrevCycle;

        private readonly HalfCyclePowerSignalBuilder _p1SignalBuilder;
        private readonly HalfCyclePowerSignalBuilder _p2SignalBuilder;
        private readonly HalfCyclePowerSignalBuilder _p3SignalBuilder;

        private SignalHalfCyclePowerTriple _currPowerSignalCycle;

        private long _requestEndTime;
        private long _requestStartTime;

        public HalfCyclePowerSignalTripleBuilder(SignalIdentifier signalId, HalfCyclePowerSignalBuilder p1SignalBuilder, HalfCyclePowerSignalBuilder p2SignalBuilder, HalfCyclePowerSignalBuilder p3SignalBuilder, TopologyEnum topology)
        {
            _signalId = signalId;
            _p1SignalBuilder = p1SignalBuilder;
            _p2SignalBuilder = p2SignalBuilder;
            _p3SignalBuilder = p3SignalBuilder;
            _isNewSignalChangedFromPrevCycle = new FENROBEX.Data.MathProcessor.IsSignalChanged();
            _p1SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _p2SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _p3SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
        }

        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // Captures the objects the phase builders hold at this moment; each phase builder
            // replaces its CurrentHalfCycle with a new object on its next Build.
            _currPowerSignalCycle = new SignalHalfCyclePowerTriple(_p1SignalBuilder.CurrentHalfCycle, _p2SignalBuilder.CurrentHalfCycle, _p3SignalBuilder.CurrentHalfCycle);

            // The indexer throws KeyNotFoundException if no triple half-cycle power parameters
            // exist for this signal id.
            CalculateParameters mathPowerParameterfromDefineCollection = calculatedParametersCollections.HalfCyclePowerTripleParameters[_signalId];
            _currPowerSignalCycle.CheckParameters(mathPowerParameterfromDefineCollection);

            newSignalsCycle.AddHalfCyclePowerTripleSignal(_signalId, _currPowerSignalCycle);
        }

        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }

        public void SetFollowCycleSignal(ref SignalsCycle prevCycle, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinaryResulotion)
        {
            // The previous cycle's triple signal is updated in place, so it points forward to this
            // cycle's three half-cycles.
            prevCycle.TryGetHalfCyclePowerTripleSignal(_signalId, out SignalHalfCyclePowerTriple prevSignalSine);

            prevSignalSine.SetNextSignal(_p1SignalBuilder.CurrentHalfCycle, _p2SignalBuilder.CurrentHalfCycle, _p3SignalBuilder.CurrentHalfCycle);
        }

        public void SetHalfCycleMembers(long requestStartTime, long requestEndTime)
        {
            _requestEndTime = requestEndTime;
            _requestStartTime = requestStartTime;
        }
    }
}
