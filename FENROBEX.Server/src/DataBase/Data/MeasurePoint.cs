/*
 * Identifies one measured point by its source, network, feeder, channel, phase and configuration
 * ID, with value equality over all six.
 */
using FENROBEX.Data.Measurements.Enums;
using System;
namespace FENROBEX.Server.DataBase.Data
{
    public class MeasurePoint
    {

        public MeasurePoint(uint sourceID, uint networkID, uint feederID, uint channelID, PhaseMeasurementEnum phase, uint configID)
        {
            SourceID = sourceID;
            NetworkID = networkID;
            FeederID = feederID;
            ChannelID = channelID;
            Phase = phase;
            ConfigID = configID;
        }
        public uint SourceID { get; private set; }
        public uint NetworkID { get; private set; }
        public uint FeederID { get; private set; }
        public uint ChannelID { get; private set; }
        public uint ConfigID { get; private set; }
        public PhaseMeasurementEnum Phase { get; private set; }
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a base one.
            if (obj == null || !(this.GetType().Equals(obj.GetType()))) return false;
            MeasurePoint o = obj as MeasurePoint;
            if (ConfigID != o.ConfigID || SourceID != o.SourceID || NetworkID != o.NetworkID || FeederID != o.FeederID || ChannelID != o.ChannelID || Phase != o.Phase)
                return false;
            return true;
        }
        public override int GetHashCode()
        {
            // ConfigID is left out of the hash. Equal points still hash alike, and points that
            // differ only in ConfigID share a hash.
            return (Int32)(SourceID ^ NetworkID ^ FeederID ^ ChannelID) + Phase.GetHashCode();
        }
       
    }
}
