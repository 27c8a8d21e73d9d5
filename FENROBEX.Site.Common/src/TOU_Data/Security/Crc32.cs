namespace FENROBEX.Site.Common.TOU_Data.Security
{
    /// <summary>
    /// Computes CRC-32 checksums byte by byte (the IEEE 802.3 parameters: reflected polynomial
    /// 0xEDB88320, initial value and final XOR 0xFFFFFFFF). Used to authenticate TOU binary files.
    /// </summary>
    public class Crc32
    {
        const uint polynomial = 0xEDB88320; // CRC-32 polynomial (representation LSB first)
        static readonly uint[] table = CreateTable(); // Lookup-table for fast computation, one entry for every byte value.
        uint _Value = 0xFFFFFFFF;

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < result.Length; ++i)
            {
                uint value = i;
                for (int j = 0; j < 8; ++j)
                {
                    if ((value & 1) != 0)
                        value = (value >> 1) ^ polynomial;
                    else
                        value >>= 1;
                }
                result[i] = value;
            }
            return result;
        }

        /// <summary>
        /// Adds one byte to the checksum.
        /// </summary>
        public void AccumulateCheckSum(byte value)
        {
            _Value = (_Value >> 8) ^ table[(_Value ^ value) & 0xFF];
        }

        /// <summary>
        /// The checksum of the bytes added so far.
        /// </summary>
        public uint Crc
        {
            get { return ~_Value; }
        }
    }
}
