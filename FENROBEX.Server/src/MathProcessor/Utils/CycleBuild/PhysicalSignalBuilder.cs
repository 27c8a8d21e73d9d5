/*
 * Turns one physical channel's data into the cycle's PhysicalCycleSignal, tagged with its
 * frequency channel. A new object is made when the data moves to a new cycle or when the frequency
 * differs from the one last used; otherwise the cached object is added again. On a frequency-only
 * change it also marks the dependent virtual signals through their IsSignalChanged flags.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;
using System;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class PhysicalSignalBuilder
    {
        private Tuple<uint, Guid> _channelID;
        private PhysicalData _physicalData;
        private Tuple<uint, Guid> _freqChannel;
        private PhysicalCycleSignal currPhisicalCycleSignal;

        public PhysicalSignalBuilder(Tuple<uint, Guid> channelID, PhysicalData physicalData, Tuple<uint, Guid> freqChannel)
        {
            _channelID = channelID;
            _freqChannel = freqChannel;
            _physicalData = physicalData;
        }

        public PhysicalData PhysicalChannelData { get { return _physicalData; } }

        public void Build(double freqValue, ref SignalsCycle newSignalsCycles)
        {
            if (_physicalData.IsCycleChanged)
            {
                var currValue = _physicalData.CurrCycleSignalData;
                // The frequency is stored so a later cycle can tell whether only the frequency
                // changed.
                _physicalData.CurrCycleFrequency = freqValue;
                currPhisicalCycleSignal = new PhysicalCycleSignal(_physicalData.CurrCycleSignalData, freqValue);
            }
            else if (freqValue != _physicalData.CurrCycleFrequency)
            {
                // Example: data unchanged, stored 50.0, new 50.1 gives a rebuilt signal with 50.1
                // and every dependent flag set to IsFreqChanged.
                _physicalData.CurrCycleFrequency = freqValue;
                currPhisicalCycleSignal = new PhysicalCycleSignal(_physicalData.CurrCycleSignalData, freqValue);
                foreach (IsSignalChanged item in _physicalData.IsVirtualNeedToChangedList)
                {
                    item.IsFreqChanged = true;
                }
            }
            newSignalsCycles.AddPhysicalSignalCycle(_channelID, currPhisicalCycleSignal, _freqChannel);
        }
        /// <summary>
        /// Advances the channel data; CycleBuilder calls it after the half-cycle and virtual stages
        /// have reset their flags.
        /// </summary>
        public void  InitNextCycle()
        {
            _physicalData.NextCycle();
        }





    }
}
