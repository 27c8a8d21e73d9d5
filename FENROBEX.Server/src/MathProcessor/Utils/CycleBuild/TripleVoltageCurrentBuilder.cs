/*
 * Combines three virtual-channel phase builders into a three-phase voltage or current signal each
 * cycle and adds it to the cycle being built. The constructor registers one shared IsSignalChanged
 * flag in each phase builder's IsChangedList. VirtualChannelSignalBuilder.Build sets
 * IsHarmonicsChanged on every entry of that list when its harmonics change, so the phases must
 * build before this builder in the same cycle. A rebuild here in turn sets IsHarmonicsChanged on
 * this builder's own list, which passes the change on to further builders. InitNextCycle must
 * clear the flag before the next cycle starts.
 */
namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.MathProcessor;
    using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
    using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
    using FENROBEX.Server.MathProcessor.Data;
    using System.Collections.Generic;


    public class TripleVoltageCurrentBuilder : IBuilder
    {
        #region Public Methods


        /// <summary>
        /// isChangedList holds the flags of the builders that depend on this one; the list is kept
        /// by reference and exposed through IsChangedList.
        /// </summary>
        public TripleVoltageCurrentBuilder(SignalIdentifier signalID, VirtualChannelSignalBuilder l1SignalBuilder, VirtualChannelSignalBuilder l2SignalBuilder, VirtualChannelSignalBuilder l3SignalBuilder, TopologyEnum topology, List<IsSignalChanged> isChangedList)
        {
            _signalID = signalID;

            _l1SignalBuilder = l1SignalBuilder;
            _l2SignalBuilder = l2SignalBuilder;
            _l3SignalBuilder = l3SignalBuilder;
            _isChangedList = isChangedList;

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
                    // This is the only assignment to _isDeltaTopology, so it stays false for every
                    // other topology; BuildValidTopology passes it to SignalCycleTriple.
                    _isDeltaTopology = topology == TopologyEnum.Ph3Delta;
                    break;


            }

            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();



            // Registered in the constructor, so the phase builders can mark this flag from their
            // very first Build.
            _l1SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _l2SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _l3SignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);


        }


        public List<IsSignalChanged> IsChangedList
        {
            get { return _isChangedList; }
        }

        public TripleSignalCycleWithChanged CurrSignalCycle { get { return _currSignalCycle; } }
        #endregion //Public Methods

        #region IBuilder Members


        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
          

        }



        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {


            // A frequency-only change does not rebuild here, and the previous triple signal is
            // wrapped again with IsEqualToPrevCycle set to true. _currSignalCycle starts null, so
            // the first Build needs the harmonics flag set.
            if (_isNewSignalChangedFromPrevCycle.IsHarmonicsChanged)
            {
                Delgate_Build(calculatedParametersCollections, ref newSignalsCycle);
                // Only the harmonics flag is passed on, so downstream builders never learn of
                // frequency changes through this builder.
                foreach (var isChangedElement in _isChangedList)
                    isChangedElement.IsHarmonicsChanged = true;
            }
            else
                _currSignalCycle = new TripleSignalCycleWithChanged(_currSignalCycle.Signal, true);


            newSignalsCycle.AddTripleVoltageCurrentSignal(_signalID, _currSignalCycle.Signal);
        }



        #endregion //IBuilder Members


        #region Private Method


        private void BuildNotValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            SignalCycleTriple signalcCycle = new SignalCycleTriple();
            _currSignalCycle = new TripleSignalCycleWithChanged(signalcCycle, false);
        }

        private void BuildValidTopology(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {

            // Takes each phase's current SignalCycleWithFreq, so the phase builders must already
            // have built this cycle.
            SignalCycleTriple signalcCycle = new SignalCycleTriple(_l1SignalBuilder.CurrVirtualSignalCycle.Signal.SignalCycleWithFreq, _l2SignalBuilder.CurrVirtualSignalCycle.Signal.SignalCycleWithFreq,
                                                                   _l3SignalBuilder.CurrVirtualSignalCycle.Signal.SignalCycleWithFreq, _isDeltaTopology);
            _currSignalCycle = new TripleSignalCycleWithChanged(signalcCycle, false);

            //Calculating statistics
            CalculateParameters parameters = calculatedParametersCollections.TripleSignalParameters[_signalID];
            // Checks run on the same object that _currSignalCycle wraps, so anything
            // CheckParameters changes is visible through it. The TripleSignalParameters lookup
            // above throws KeyNotFoundException if this signal ID is missing.
            signalcCycle.CheckParameters(parameters);


        }



        #endregion //Private Method


        #region Private Fields

        private SignalIdentifier _signalID;

        /// <summary>
        /// Shared with the three phase builders, which set it; this builder only reads it and
        /// clears it.
        /// </summary>
        private IsSignalChanged _isNewSignalChangedFromPrevCycle;
        private TripleSignalCycleWithChanged _currSignalCycle;
        private List<IsSignalChanged> _isChangedList;
        private VirtualChannelSignalBuilder _l1SignalBuilder;
        private VirtualChannelSignalBuilder _l2SignalBuilder;
        private VirtualChannelSignalBuilder _l3SignalBuilder;
        readonly bool _isDeltaTopology;
        delegate void delegate_Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle);
        private delegate_Build Delgate_Build;


        #endregion //Private Fields
    }
}
