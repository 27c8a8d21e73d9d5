/*
 * Holds one required channel with its factor and up to two optional channel–factor pairs stored as
 * nullable fields. The constructor copies the values unchecked, so a channel can be present with a
 * null factor or the reverse, and each optional field must be checked for HasValue before use.
 */
namespace FENROBEX.Server.MathProcessor.Data
{
    public class VirtualChannelStructure
    {
        public uint Channel1;
        public float FactorChannel1;
        public uint? Channel2;
        public float? FactorChannel2;
        public uint? Channel3;
        public float? FactorChannel3;

        public VirtualChannelStructure(uint channel1, float factorChannel1, uint? channel2, float? factorChannel12, uint? channel3, float? factorChannel3)
        {
            Channel1 = channel1;
            FactorChannel1 = factorChannel1;
            Channel2 = channel2;
            FactorChannel2 = factorChannel12;
            Channel3 = channel3;
            FactorChannel3 = factorChannel3;
        }
    }
}
