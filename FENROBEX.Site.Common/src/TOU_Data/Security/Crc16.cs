using System;
namespace FENROBEX.Site.Common.TOU_Data.Security
{
    /// <summary>
    /// Computes and validates CRC-16 checksums, i.e. 2-byte cyclic redundancy checks used for error detection.
    /// Uses parameters for MODBUS-RTU.
    /// </summary>

    /* 
     * More information on CRC-16:
     * http://en.wikipedia.org/wiki/Cyclic_redundancy_check
     * http://www.parallaxinc.com/tech_docs/ACC_docs/old_errata_and_other/sb601023.html
     * http://www.aqusense.com/blog/modbus-rtu-serial-communication-training/
     * http://www.digi.com/wiki/developer/index.php/Internal_CRC-16_Calculation
     */
    public class Crc16
    {
        /// <summary>
        /// Reflected form of the polynomial. With the 0xFFFF start and no final XOR, this gives the
        /// Modbus CRC.
        /// </summary>
        const ushort polynomial = 0xA001; // CRC-16 polynomial (representation LSB first)
        ushort[] table = new ushort[256]; // Lookup-table for fast computation, one entry for every byte value.

        /// <summary>
        /// Initializes a new instance of the FENROBEX.Site.Common.TOU_Data.Security.Crc16 class.
        /// </summary>
        public Crc16()
        {
            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // Bits are processed LSB first. Each entry is the CRC register after feeding
                    // one byte value into a zero register.
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }

        /// <summary>
        /// Calculates the CRC-16 checksum for an array of bytes.
        /// </summary>
        public ushort ComputeChecksum(byte[] bytes)
        {
            // Modbus starts the register at 0xFFFF, so an empty array returns 0xFFFF.
            ushort crc = 0xFFFF;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The cast keeps only the low 8 bits, which selects one of the 256 table entries.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            return crc;
        }

        /// <summary>
        /// Calculates the CRC-16 checksum for an array of bytes and converts it to 2 bytes.
        /// </summary>
        public byte[] ComputeChecksumBytes(byte[] bytes)
        { 
            ushort crc = ComputeChecksum(bytes);
            // BitConverter uses machine byte order. On little-endian hosts the low byte comes
            // first, which is the order Modbus frames carry.
            return BitConverter.GetBytes(crc);
        }
    }
}
