/*
 * Holds one nominal-data record. Tag and IsNetwork are fixed by the constructor, while Network and
 * Feeder stay writable for callers to fill in later.
 */
namespace FENROBEX.PowerQuality.LimitConfiguration
{
    public class DataAboutNominal
    {
        public int Tag
        {
            get;
            private set;
        }
        public int Network
        {
            get;
            set;
        }
        public int Feeder
        {
            get;
            set;
        }

        public bool IsNetwork
        {
            get;
            private set;
        }

        public DataAboutNominal(int tag,bool isNetwork)
        {
            Tag = tag;
            IsNetwork = isNetwork;
        }
    }
}
