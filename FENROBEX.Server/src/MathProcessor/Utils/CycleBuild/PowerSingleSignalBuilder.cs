/*
 * Builds the single power signal from a voltage and a current virtual builder. Both builders get
 * the same IsSignalChanged flag, so a harmonic change in either one triggers a rebuild. Otherwise
 * the previous power signal is added again. On a rebuild the signal is checked against its power
 * parameters, and IsHarmonicsChanged is passed on to every flag in the list of dependents.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class PowerSingleSignalBuilder : IBuilder
    {
        private SignalIdentifier _signalID;
        private VirtualChannelSignalBuilder _voltageSignalBuilder;
        private VirtualChannelSignalBuilder _currentSignalBuilder;
        /// <summary>
        /// One flag shared by both source builders; InitNextCycle clears it before the next cycle.
        /// </summary>
        IsSignalChanged _isNewSignalChangedFromPrevCycle;
        private List<IsSignalChanged> _isChangedList;
        SignalCyclePower _currPowerSignalCycle;
        /// <summary>
        /// Harmonic layout handed to each new SignalCyclePower.
        /// </summary>
        CycleCollections.Structures.PowerSignalHarmonicsStruct _powerHarmonicStruct;

        public PowerSingleSignalBuilder(SignalIdentifier signalID, CycleCollections.Structures.PowerSignalHarmonicsStruct powerHarmonicStruct,
                                        VirtualChannelSignalBuilder voltageSignalBuilder, VirtualChannelSignalBuilder currentSignalBuilder,
                                        List<IsSignalChanged> isChangedList)
        {
            _signalID = signalID;
            _powerHarmonicStruct = powerHarmonicStruct;
            _voltageSignalBuilder = voltageSignalBuilder;
            _currentSignalBuilder = currentSignalBuilder;
            // The same object is added to both lists, so a change reported by either source marks
            // it.
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();
            _voltageSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _currentSignalBuilder.IsChangedList.Add(_isNewSignalChangedFromPrevCycle);
            _isChangedList = isChangedList;
        }

        /// <summary>
        /// Dependents reach this list to register their own flags, the same way this builder
        /// registers with its voltage and current builders.
        /// </summary>
        public List<IsSignalChanged> IsChangedList { get { return _isChangedList; } }
        public SignalCyclePower CurrPowerSignalCycle { get { return _currPowerSignalCycle;  } }

        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }


        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {

            // Only harmonic changes cause a rebuild; IsFreqChanged is not read here.
            if (_isNewSignalChangedFromPrevCycle.IsHarmonicsChanged)
            {
                // Uses the current cycles that stage 3 has just built for both source channels.
                SignalCycleVirtualChannel voltgeSignalCycle = _voltageSignalBuilder.CurrVirtualSignalCycle.Signal.SignalCycleWithFreq.SignalCycleVirtualChannel;
                SignalCycleVirtualChannel currenttSignalCycle = _currentSignalBuilder.CurrVirtualSignalCycle.Signal.SignalCycleWithFreq.SignalCycleVirtualChannel;

                _currPowerSignalCycle = new SignalCyclePower(voltgeSignalCycle, currenttSignalCycle, _powerHarmonicStruct);

                CalculateParameters parameters = calculatedParametersCollections.PowerSingleParameters[_signalID];
                _currPowerSignalCycle.CheckParameters(parameters);

                // Passes the change to the builders that depend on this power signal so their own
                // rebuild checks fire.
                foreach (IsSignalChanged item in _isChangedList)
                {
                    item.IsHarmonicsChanged = true;
                }
            }
            // Until the first rebuild, the cached power signal is null and null is what gets
            // added.
            newSignalsCycle.AddPowerSingleSignal(_signalID, _currPowerSignalCycle);

        }
    }
}
