using System;

namespace FENROBEX.Common
{
    /// <summary>
    /// Byte-order and fixed-point conversions for device values.
    /// </summary>
    public static class FENROBEXConverters
    {
        /// <summary>
        /// Reverses 2-, 4- or 8-byte arrays in place. Arrays of any other length are left
        /// unchanged.
        /// </summary>
        public static void EndianSwitchByteArray(byte[] Data)
        {
            switch (Data.Length)
            {
                case 2:
                    byte swap = Data[0];
                    Data[0] = Data[1];
                    Data[1] = swap;
                    break;
                case 4:
                    swap = Data[0];
                    Data[0] = Data[3];
                    Data[3] = swap;
                    swap = Data[1];
                    Data[1] = Data[2];
                    Data[2] = swap;
                    break;
                case 8:
                    swap = Data[0];
                    Data[0] = Data[7];
                    Data[7] = swap;
                    swap = Data[1];
                    Data[1] = Data[6];
                    Data[6] = swap;
                    swap = Data[2];
                    Data[2] = Data[5];
                    Data[5] = swap;
                    swap = Data[3];
                    Data[3] = Data[4];
                    Data[4] = swap;
                    break;
            }
        }

        /// <summary>
        /// Equals 2^-11 = 1/2048, the step of the 2.11 format.
        /// </summary>
        private static readonly double N211d = 0.00048828125;
        private static readonly float N211f = 0.00048828125F;

        /// <summary>
        /// Converts a value from type 2.11 to Float.
        /// </summary>
        /// <param name="I"></param>
        /// <returns></returns>
        public static float Convert511ToFloat(ushort I)
        {
            // Bit 15 is the sign and bits 0-14 are the magnitude in steps of 1/2048. So 0x8800
            // gives -1.0, the range is about ±16, and 0x8000 gives negative zero.
            if ((I & 0x8000) > 0)
            {
                return -((I & 0x7FFF) * N211f);
            }
            else
            {
                return (I & 0x7FFF) * N211f;
            }
        }

        /// <summary>
        /// Converts a value from type 2.11 to Double.
        /// </summary>
        /// <param name="I"></param>
        /// <returns></returns>
        public static double Convert511ToDouble(ushort I)
        {
            if ((I & 0x8000) > 0)
            {
                return -((I & 0x7FFF) * N211d);
            }
            else
            {
                return (I & 0x7FFF) * N211d;
            }
        }

        /// <summary>
        /// Converts a value from Float to type 2.11.
        /// </summary>
        /// <param name="F"></param>
        /// <returns></returns>
        public static ushort ConvertFloatTo511(float F)
        {
            ushort sign = 0;
            if (F < 0)
            {
                F *= -1;
                sign = 0x8000;
            }
            // 1.5 gives 3072 (0x0C00), -1.5 gives 0x8C00. Math.Round rounds midpoints to even.
            return (ushort)(sign | (ushort)Math.Round(F / N211f));
        }

        /// <summary>
        /// Converts a value from type 1.15 to Float.
        /// </summary>
        /// <param name="I"></param>
        /// <returns></returns>
        public static float Convert115ToFloat(ushort I)
        {
            // Here bit 15 adds 1 rather than a sign, so the range is 0 to just under 2. For
            // example, 0xC000 gives 1 + 16384/32768 = 1.5.
            return ((I & 0x8000) >> 15) + (I & 0x7FFF) / 32768f;
        }

        /// <summary>
        /// Converts a value from type 1.15 to Double.
        /// </summary>
        /// <param name="I"></param>
        /// <returns></returns>
        public static double Convert115ToDouble(ushort I)
        {
            return ((I & 0x8000) >> 15) + (I & 0x7FFF) / 32768d;
        }

        /// <summary>
        /// Converts a value from Double to type 1.15.
        /// </summary>
        /// <param name="U"></param>
        /// <returns></returns>
        public static ushort ConvertDoubleTo115(double U)
        {
            // This is the inverse of Convert115ToDouble for 0 ≤ U < 2: 1.5 gives 49152 (0xC000).
            // Midpoints round to even.
            return (ushort)Math.Round(U * 32768d);
        }

        /// <summary>
        /// Converts a value from Float to type 1.15.
        /// </summary>
        /// <param name="U"></param>
        /// <returns></returns>
        public static ushort ConvertFloatTo115(float U)
        {
            return (ushort)Math.Round(U * 32768f);
        }
    }
}
