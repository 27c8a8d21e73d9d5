/*
 * Converts between floating-point values and two 16-bit fixed-point encodings, and reverses byte
 * order in place for 2-, 4- and 8-byte buffers. One encoding keeps a sign in bit 15 and a
 * magnitude in the low 15 bits scaled by 1/2048. The other reads bit 15 as the integer 1 and the
 * low 15 bits as a fraction of 32768.
 */
using System;

namespace FENROBEX.Server.Common
{
    public static class FENROBEXConverters
    {
        static readonly double N211d = 1.0 / 2048.0;
        static readonly float N211f = (float)(1.0 / 2048.0);

        #region Member Methods

        public static void EndianSwitchByteArray(byte[] Data)
        {
            byte FirstByte;
            // A null array throws NullReferenceException; lengths other than 2, 4 and 8 leave the
            // array unchanged.
            switch (Data.Length)
            {
                case 2:
                    FirstByte = Data[0];
                    Data[0] = Data[1];
                    Data[1] = FirstByte;
                    break;
                case 4:
                    FirstByte = Data[0];
                    Data[0] = Data[3];
                    Data[3] = FirstByte;
                    FirstByte = Data[1];
                    Data[1] = Data[2];
                    Data[2] = FirstByte;
                    break;
                case 8:
                    FirstByte = Data[0];
                    Data[0] = Data[7];
                    Data[7] = FirstByte;
                    FirstByte = Data[1];
                    Data[1] = Data[6];
                    Data[6] = FirstByte;
                    FirstByte = Data[2];
                    Data[2] = Data[5];
                    Data[5] = FirstByte;
                    FirstByte = Data[3];
                    Data[3] = Data[4];
                    Data[4] = FirstByte;
                    break;
                case 3:
                    break;
            }
        }

        public static float Convert511ToFloat(ushort I)
        {
            // Sign-magnitude decode: 0x8C00 has bit 15 set and low bits 0x0C00 = 3072, so the
            // result is -3072 / 2048 = -1.5.
            return ((I & 1 << 15) > 0) ? (-(I & (0x7FFF)) * N211f) : ((I & (0x7FFF)) * N211f);
        }

        public static double Convert511ToDouble(ushort I)
        {
            return ((I & 1 << 15) > 0) ? (-(I & (0x7FFF)) * N211d) : ((I & (0x7FFF)) * N211d);
        }

        public static ushort ConvertFloatTo511(float F)
        {
            int I0;
            if (F >= 0)
                I0 = 0;
            else
                I0 = 1;
            F = Math.Abs(F);
            int I1 = (int)Math.Floor(F);
            // The fraction becomes a count of 1/2048 steps, truncated toward zero, that fills bits
            // 0-10, and the integer part is shifted into bits 11-14. A value round-trips only when
            // its magnitude is below 16. For example, -1.5 gives I1 = 1 and I2 = 1024, for a
            // result of 0x8C00.
            int I2 = (int)((F - I1) / N211f);
            ushort FixPoint = (ushort)((I0 << 15) | (I1 << 11) | I2);
            return FixPoint;
        }

        public static float Convert115ToFloat(ushort I)
        {
            // Covers 0 up to just under 2: 0xC000 decodes to 1 + 16384 / 32768 = 1.5, and
            // ConvertDoubleTo115(1.5) rounds 49152 back to 0xC000.
            return (((I & (1 << 15)) >> 15) + ((I & (0x7FFF)) / 32768.0f));
        }

        public static double Convert115ToDouble(ushort I)
        {
            return (((I & (1 << 15)) >> 15) + ((I & (0x7FFF)) / 32768.0));
        }

        public static ushort ConvertDoubleTo115(double U)
        {
            return (UInt16)Math.Round(U * 32768.0);
        }

        public static ushort ConvertFloatTo115(float U)
        {
            return (UInt16)Math.Round(U * 32768.0f);
        }

        #endregion
    }
}
