/*
 * Bundles the channel parameters, the network/feeder parameters and a map from uint keys to lists
 * of uint values so they can be passed around as one value.
 */
using FENROBEX.Data.Measurements;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class InstantComponentsRTParameterContainer
    {
        public readonly IEnumerable<MeasurementParameterBase> ChannelParameters;
        public readonly IEnumerable<MeasurementParameterBase> NetworkFeaderParameters;
        /// <summary>
        /// Readonly only stops the field from being reassigned. The dictionary and its lists can
        /// still change, because the constructor stores the caller's references.
        /// </summary>
        public readonly Dictionary<uint, List<uint>> NetworkFeederMap;

        public InstantComponentsRTParameterContainer(IEnumerable<MeasurementParameterBase> channelParameters, IEnumerable<MeasurementParameterBase> networkFeaderParameters, Dictionary<uint, List<uint>> networkFeederMap)
        {
            ChannelParameters = channelParameters;
            NetworkFeaderParameters = networkFeaderParameters;
            NetworkFeederMap = networkFeederMap;
        }
    }
}
