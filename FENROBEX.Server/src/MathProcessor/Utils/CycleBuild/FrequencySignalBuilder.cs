/*
 * Wraps the frequency channel data and exposes the current cycle's duration and frequency, which
 * CycleBuilder uses to time each cycle and passes to the physical builders. Build makes a new
 * SignalCycleFrequency only when the data reports a new cycle, otherwise it adds the cached one
 * again; InitNextCycle moves the data to the next cycle.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.Data;
using System;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public class FrequencySignalBuilder : IBuilder
    {
        private Tuple<uint, Guid> _channelIDAndcomp;
        private SignalFrequencyData _physicalData;
        /// <summary>
        /// Stays null until a Build sees IsCycleChanged, and is reused across cycles whose data did
        /// not change.
        /// </summary>
        private SignalCycleFrequency currPhisicalCycleSignal;

        public FrequencySignalBuilder(uint channelID, Guid compGuid, ChannelSimpleAnalogue32FormatedData freqChannelData, float minRange, float maxRange)
        {
            _channelIDAndcomp = new Tuple<uint, Guid>(channelID, compGuid);
            _physicalData = new SignalFrequencyData(freqChannelData, minRange, maxRange);
            currPhisicalCycleSignal = null;

        }
        public SignalFrequencyData SignalFeqData { get { return _physicalData; } }

        public long CurrentCycleDurationInTicks { get { return _physicalData.CurrentCycleDurationInTicks; } }
        public double CurrentCycleDurationInSeconds { get { return _physicalData.CurrentCycleDurationInSeconds; } }
        public double CurrentCycleFrequency { get { return _physicalData.CurrentCycleFrequency; } }

        public void InitNextCycle()
        {
            _physicalData.NextCycle();
        }

        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // The frequency signal is checked against the frequency parameters only when it is
            // recreated, not on cycles that reuse it.
            if (_physicalData.IsCycleChanged)
            {
                var currFreq = _physicalData.CurrCycleSignalData;
                currPhisicalCycleSignal = new SignalCycleFrequency(_physicalData.CurrentCycleFrequency);
                currPhisicalCycleSignal.CheckParameters(calculatedParametersCollections.FreqParameters.Value);
            }
            newSignalsCycle.AddPhysicalSignalCycle(_channelIDAndcomp, currPhisicalCycleSignal);
        }
    }
}
