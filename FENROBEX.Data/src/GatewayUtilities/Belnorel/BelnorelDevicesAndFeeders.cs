/*
 * Maps each BelnorelDevice to its feeders; because devices compare by DeviceID, the map holds one
 * entry per ID.
 */
using System.Collections.Generic;

namespace FENROBEX.Data.GatewayUtilities.Belnorel
{
    public class BelnorelDevicesAndFeeders
    {
        /// <summary>
        /// BelnorelDeviceToFeedersMap 
        /// </summary>
        public Dictionary<BelnorelDevice, List<BelnorelFeeder>> BelnorelDeviceToFeedersMap { get; private set; }

        public BelnorelDevicesAndFeeders()
        {
            BelnorelDeviceToFeedersMap = new Dictionary<BelnorelDevice, List<BelnorelFeeder>>();
        }

        /// <summary>
        /// Keeps the passed dictionary itself, so changes through either reference are shared.
        /// </summary>
        public BelnorelDevicesAndFeeders(Dictionary<BelnorelDevice, List<BelnorelFeeder>> belnorelDeviceToFeedersMap)
        {
            BelnorelDeviceToFeedersMap = belnorelDeviceToFeedersMap;
        }
    }
}
