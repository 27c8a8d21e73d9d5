/*
 * Turns the three-phase signal from a TripleVoltageCurrentBuilder into one SignalHalfCycleTriple
 * per cycle. The constructor picks the build routine from the topology once and adds this
 * builder's change flag to the triple builder's IsChangedList. Build runs that routine and stores
 * the result in the cycle under _signalID. SetFollowCycleSignal links the previous cycle's
 * half-cycle signal to the triple builder's current signal. InitNextCycle clears the change flag
 * between cycles.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    /// <summary>
    /// Builds the half-cycle signal for a three-phase group, but only for delta topologies.
    /// </summary>
    public class HalfCycleTripleSignalBuilder : IBuilderHalfCycle
    {
        private SignalIdentifier _signalID;
        TripleVoltageCurrentBuilder _virtualTripleSignalBuilder;
        bool _forceHalfCycleWaveformCalc;
        /// <summary>
        /// This one flag object is shared with the triple builder through its IsChangedList. This
        /// class only clears it and never reads it.
        /// </summary>
        IsSignalChanged _isNewSignalChangedFromPrevCycle;
        SignalHalfCycleTriple _currSignalCycle;

        long _requestEndTime;
        long _requestStartTime;
        private bool _isFirstTime;
        /// <summary>
        /// The routine is chosen once in the constructor, so Build does not branch on topology each
        /// cycle.
        /// </summary>
        private delegate void delegate_Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle);
        private delegate_Build Delgate_Build;
        /// <summary>
        /// This is readonly and set only in the delta case, so it is false for wye, single-phase
        /// and unknown topologies.
        /// </summary>
        private readonly bool _isDeltaTopology;



        public HalfCycleTripleSignalBuilder(SignalIdentifier signalID, TripleVoltageCurrentBuilder virtualTripleSignalBuilder, TopologyEnum topology, bool forceHalfCycleWaveformCalc)
        {
            _signalID = signalID;
            _virtualTripleSignalBuilder = virtualTripleSignalBuilder;
            _forceHalfCycleWaveformCalc = forceHalfCycleWaveformCalc;
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();
            // Registration happens once per builder, so constructing two builders for the same
            // triple builder adds two separate flags to its list.
            _virtualTripleSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);

            // Wye and single-phase topologies get an empty SignalHalfCycleTriple. Any other value
            // leaves Delgate_Build null, so Build throws.
            switch (topology)
            {
                case TopologyEnum.ThreeSinglePhaseWye:
                case TopologyEnum.WYE:
                case TopologyEnum.SinglePhase:
                    Delgate_Build = BuildNotValidTopology;
                    break;
                case TopologyEnum.ThreePhaseThreeWireDelta:
                case TopologyEnum.ThreePhaseFourWireDelta:
                    Delgate_Build = BuildValidTopology;
                    // The flag is true only for four-wire delta. For three-wire delta it stays
                    // false.
                    _isDeltaTopology = topology == TopologyEnum.ThreePhaseFourWireDelta ? true : false;
                    break;
                default:
                    break;
            }
        }

        public void SetHalfCycleMembers(long requestStartTime, long requestEndTime)
        {
            _requestEndTime = requestEndTime;
            _requestStartTime = requestStartTime;
        }
        /// <summary>
        /// Both fields are reset, so a change flagged in one cycle does not carry into the next.
        /// </summary>
        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }

        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // The delegate assigns _currSignalCycle first, so the add below always stores the
            // object made in this call and never one from an earlier cycle.
            Delgate_Build.Invoke(calculatedParametersCollections, ref newSignalsCycle);
            newSignalsCycle.AddHalfCycleTripleSignal(_signalID, _currSignalCycle);
        }

        public void SetFollowCycleSignal(ref SignalsCycle prevCycle, bool isFirstCycleInFirstDataObject, bool islastCycleInlastDataObject, bool isBinaryResulotion)
        {
            SignalHalfCycleTriple prevHalfChannelCycle;
            // When the previous cycle has no triple signal, a temporary empty one is linked
            // instead. It is never stored in prevCycle.
            if (!prevCycle.TryGetHalfCycleTripleVoltageCurrentSignal(_signalID, out prevHalfChannelCycle))
            {
                prevHalfChannelCycle = new SignalHalfCycleTriple();
            }
            // The triple builder's CurrSignalCycle must already be set when this runs. If it is
            // null, this line throws a NullReferenceException.
            prevHalfChannelCycle.SetNextSignale(_virtualTripleSignalBuilder.CurrSignalCycle.Signal, _virtualTripleSignalBuilder.CurrSignalCycle.IsEqualToPrevCycle);

        }

        /// <summary>
        /// The object is created without signal data or a parameter check, so there is nothing to
        /// validate.
        /// </summary>
        private void BuildNotValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            _currSignalCycle = new SignalHalfCycleTriple();
        }
        /// <summary>
        /// Unlike the other builders, a new object is created on every call, whatever the change
        /// flags say. The triple builder must already have built this cycle's signal before this
        /// runs.
        /// </summary>
        private void BuildValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // HalfCycleTripleParameters must contain _signalID for every valid-topology signal.
            _currSignalCycle = new SignalHalfCycleTriple(_virtualTripleSignalBuilder.CurrSignalCycle.Signal, _forceHalfCycleWaveformCalc, _isDeltaTopology);


            CalculateParameters parameters = calculatedParametersCollections.HalfCycleTripleParameters[_signalID];
            _currSignalCycle.CheckParameters(parameters);
        }

    }
}
