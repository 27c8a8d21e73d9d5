/*
 * Describes a feeder by its numeric ID, name and topology type, all set once in the constructor.
 * ToString returns only the name, so anything that shows the object as text shows the name.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Mobile.Core
{
    public class FeederInfo
    {
        public uint FeederID { get; private set; }
        public string FeederName { get; private set; }
        public TopologyEnum TopologyType { get; private set; }

        public FeederInfo(uint feederID, string feederName, TopologyEnum topologyType)
        {
            FeederID = feederID;
            FeederName = feederName;
            TopologyType = topologyType;
        }

        public override string ToString()
        {
            return FeederName;
        }
    }
}
