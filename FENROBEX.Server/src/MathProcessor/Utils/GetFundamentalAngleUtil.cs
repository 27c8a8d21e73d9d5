/*
 * Computes one fundamental angle per feeder from the signal of that feeder's reference channel.
 * For each entry, the reference channel key becomes a signal identifier and its virtual-channel
 * signal is looked up. A phasor is then calculated on that signal as a reference channel, and its
 * FundamentalAngleV1 is stored under the feeder ID.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static class GetFundamentalAngleUtil
    {
        public static Dictionary<uint, double> GetFundamentalAngle(Dictionary<uint, Tuple<uint, Guid>> feederToReferenceChannelNeededFundamentalAngle, Dictionary<SignalIdentifier, SignalCycleVirtualChannelWithFreqAndTime> virtualChannelSignals)
        {
            Dictionary<uint, double> fundamentalAngles = new Dictionary<uint, double>();

            foreach (KeyValuePair<uint,Tuple<uint,Guid>> item in feederToReferenceChannelNeededFundamentalAngle)
            {
                // The identifier wraps the whole (uint, Guid) key with false and must match a key
                // in virtualChannelSignals, or the indexer throws KeyNotFoundException.
                SignalIdentifier signalIdentifier = new ChannelSignalIdentifiear(item.Value, false);
          
                CalcFundamentalAngle(ref fundamentalAngles,item.Key, virtualChannelSignals[signalIdentifier].SignalCycleWithFreq.SignalCycleVirtualChannel);

            }

            return fundamentalAngles;
        }

        private static void CalcFundamentalAngle(ref Dictionary<uint, double> fundamentalAngles,uint feederID, SignalCycleVirtualChannel signal)
        {
            // FundamentalAngleV1 is read from the same signal object right after this call, so the
            // phasor calculation must run first.
            signal.CalculatePhasor(doPhasor: true, isReferenceChannel: true);


            // Add cannot meet a duplicate key here, since feeder IDs come from the keys of the
            // input dictionary.
            fundamentalAngles.Add(feederID,signal.FundamentalAngleV1);
        }
    }
}
