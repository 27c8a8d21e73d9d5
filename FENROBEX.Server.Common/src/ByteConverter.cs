/*
 * Converts sizes between bytes and binary multiples, 1024 per step. ConvertBytesTo divides a byte
 * count, and ConvertMegaBytesTo scales a megabyte count up or down. Both methods pick the factor
 * by ByteGroup and throw NotSupportedException for any group that has no case.
 */
using System;

namespace FENROBEX.Server.Common
{
    public static class ByteConverter
    {
        /// <summary>
        /// Only Bytes through TeraBytes have cases in the converters; passing Giga, MB, KB or GB
        /// throws NotSupportedException.
        /// </summary>
        public enum ByteGroup
        {
            Bytes, KiloBytes, MegaBytes, GigaBytes, TeraBytes,
            // Names the server and other parts use.
            Giga,
            MB,
            KB,
            GB
        }

        public static double ConvertBytesTo(long Value, ByteGroup Group)
        {
            // The long is widened to double first so the divisions keep fractions: 1536 bytes to
            // KiloBytes gives 1.5.
            double ResultValue = (double)Value;
            switch (Group)
            {
                case ByteGroup.Bytes:
                    return ResultValue;
                case ByteGroup.KiloBytes:
                    return ResultValue /= 1024.0;
                case ByteGroup.MegaBytes:
                    return ResultValue /= 1048576.0;
                case ByteGroup.GigaBytes:
                    return ResultValue /= 1073741824.0;
                case ByteGroup.TeraBytes:
                    return ResultValue /= 1099511627776.0;
                default:
                    throw new NotSupportedException();
            }
        }

        public static double ConvertMegaBytesTo(int Value, ByteGroup Group)
        {
            return ConvertMegaBytesTo((double)Value, Group);
        }

        public static double ConvertMegaBytesTo(double Value, ByteGroup Group)
        {
            switch (Group)
            {
                case ByteGroup.Bytes:
                    // Scaling uses powers of two: 3 MB to Bytes is 3 * 2^20 = 3145728, and 512 MB
                    // to GigaBytes is 0.5.
                    return Value * Math.Pow(2.0, 20.0);
                case ByteGroup.KiloBytes:
                    return Value * Math.Pow(2.0, 10.0);
                case ByteGroup.MegaBytes:
                    return Value;
                case ByteGroup.GigaBytes:
                    return Value /= Math.Pow(2.0, 10.0);
                case ByteGroup.TeraBytes:
                    return Value /= Math.Pow(2.0, 20.0);
                default:
                    throw new NotSupportedException(); ;
            }
        }
    }
}
