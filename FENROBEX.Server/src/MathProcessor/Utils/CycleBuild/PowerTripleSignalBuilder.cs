/*
 * Builds the three-phase power signal for each cycle from three single-phase power builders and
 * adds it to the cycle being assembled. PowerTripleSignalBuilder registers one IsSignalChanged
 * flag in the IsChangedList of each phase builder. It never sets that flag to true itself, so it
 * rebuilds only after other code marks the flag; otherwise it adds the previous cycle's object
 * again. The phase builders must build before it in the same cycle, and InitNextCycle clears the
 * flag between cycles. The two wrapper classes pair a signal with an IsEqualToPrevCycle marker for
 * other builders.
 */
namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.MathProcessor;
    using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
    using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
    using FENROBEX.Server.MathProcessor.Data;

    public class PowerTripleSignalBuilder : IBuilder
    {

        #region Private Fields

        private SignalIdentifier _signalID;
        private IsSignalChanged _isNewSignalChangedFromPrevCycle;
        /// <summary>
        /// Kept between cycles so that an unchanged cycle can reuse it; it is null until the first
        /// rebuild.
        /// </summary>
        private SignalCyclePowerTriple _currPowerSignalCycle;

        private PowerSingleSignalBuilder _p1SignalBuilder;
        private PowerSingleSignalBuilder _p2SignalBuilder;
        private PowerSingleSignalBuilder _p3SignalBuilder;

        delegate void delegate_Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle);
        /// <summary>
        /// Chosen once in the constructor from the topology, so Build does not test the topology on
        /// every cycle.
        /// </summary>
        private delegate_Build Delgate_Build;

        #endregion //Private Fields

        #region Constructor



        public PowerTripleSignalBuilder(SignalIdentifier signalID, PowerSingleSignalBuilder p1SignalBuilder, PowerSingleSignalBuilder p2SignalBuilder, PowerSingleSignalBuilder p3SignalBuilder, TopologyEnum topology)
        {
            _signalID = signalID;
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();

            _p1SignalBuilder = p1SignalBuilder;
            _p2SignalBuilder = p2SignalBuilder;
            _p3SignalBuilder = p3SignalBuilder;

            // The same flag instance goes to all three phase builders, so a change marked by any
            // one phase reaches this builder.
            _p1SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _p2SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _p3SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);

            // Single-phase and two-phase topologies get an empty power cycle; star and delta
            // topologies get the combined one.
            switch (topology)
            {
                case TopologyEnum.Ph1:
                case TopologyEnum.Ph2:
                case TopologyEnum.Ph2Line:
                    Delgate_Build = BuildNotValidTopology;

                    break;
                case TopologyEnum.Ph3Star:
                case TopologyEnum.Ph3Delta:
                    Delgate_Build = BuildValidTopology;
                    break;
            }


        }


        #endregion //Constructor


        #region IBuilder Members


        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // Only IsHarmonicsChanged triggers a rebuild; IsFreqChanged is cleared in
            // InitNextCycle but is never read here.
            if (_isNewSignalChangedFromPrevCycle.IsHarmonicsChanged)
            {
                Delgate_Build(calculatedParametersCollections, ref newSignalsCycle);
              
            }

            // Runs on every call, whether or not anything changed, so the cycle always gets an
            // entry for this signal ID.
            newSignalsCycle.AddPowerTripleSignal(_signalID, _currPowerSignalCycle);
        }


        /// <summary>
        /// Must run between cycles, because this is the only place this class resets the shared
        /// flag.
        /// </summary>
        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }


        #endregion //IBuilder Members

        #region Private Methods

        private void BuildNotValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            _currPowerSignalCycle = new SignalCyclePowerTriple();
          
        }

        private void BuildValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            
            // Reads each phase builder's CurrPowerSignalCycle, which must already hold this
            // cycle's result.
            _currPowerSignalCycle = new SignalCyclePowerTriple(_p1SignalBuilder.CurrPowerSignalCycle, _p2SignalBuilder.CurrPowerSignalCycle, _p3SignalBuilder.CurrPowerSignalCycle);
            // The indexer throws KeyNotFoundException if the collections have no entry for this
            // signal ID.
            CalculateParameters parameters = calculatedParametersCollections.PowerTripleParameters[_signalID];
            _currPowerSignalCycle.CheckParameters(parameters);
        }

        #endregion //PrivateMethods
    }






    /// <summary>
    /// This class represents the height level of signal binding IsChanged with SignalCycle
    /// </summary>
    public class SimpleSignalCycleWithChanged
    {
        private CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreqAndTime _signal;

        /// <summary>
        /// Wraps the frequency-carrying signal in a new SignalCycleVirtualChannelWithFreqAndTime on
        /// every construction, even when the caller marks it equal to the previous cycle.
        /// </summary>
        public SimpleSignalCycleWithChanged(FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreq signal, bool isEqualToPrev)
        {
            _signal = new CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreqAndTime(signal);
            IsEqualToPrevCycle = isEqualToPrev;
        }

        public CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreqAndTime Signal
        {
            get { return _signal; }
        }

        public bool IsEqualToPrevCycle { get; set; }
    }



    /// <summary>
    /// This class represents the height level of signal binding IsChanged with SignalCycle
    /// </summary>
    public class TripleSignalCycleWithChanged
    {
        private SignalCycleTriple _signal;

        /// <summary>
        /// Stores the given triple signal as it is, without wrapping, so the wrapper and the caller
        /// refer to the same object.
        /// </summary>
        public TripleSignalCycleWithChanged(SignalCycleTriple signal, bool isEqualToPrevCycle)
        {
            _signal = signal;
            IsEqualToPrevCycle = isEqualToPrevCycle;
        }

        public bool IsEqualToPrevCycle { get; set; }

        public SignalCycleTriple Signal
        {
            get { return _signal; }
        }
    }

}
