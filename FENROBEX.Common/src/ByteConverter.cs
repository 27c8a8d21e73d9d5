/*
 * Converts byte counts, and megabyte values given as int or double, into another binary unit,
 * where each unit step is a factor of 1024. The int megabyte overload only widens its argument and
 * hands it to the double overload. Any group outside the five named ones throws
 * NotSupportedException.
 */
using System;

namespace FENROBEX.Common
{
    public static class ByteConverter
    {
        public enum ByteGroup
        {
            Bytes,
            KiloBytes,
            MegaBytes,
            GigaBytes,
            TeraBytes
        }

        /// <summary>
        /// The four constants are 64-bit, so the terabyte product of 1024 to the fourth power fits
        /// without overflow.
        /// </summary>
        public const Int64 OneKiloByte = 1024;
        public const Int64 OneMegaByte = OneKiloByte * OneKiloByte;
        public const Int64 OneGigaByte = OneKiloByte * OneKiloByte * OneKiloByte;
        public const Int64 OneTeraByte = OneKiloByte * OneKiloByte * OneKiloByte * OneKiloByte;

        public static Double ConvertBytesTo(Int64 Value, ByteGroup Group)
        {
            // Widening to double before dividing keeps the fraction, so 1536 bytes as KiloBytes
            // gives 1.5 rather than 1.
            Double Tmp = System.Convert.ToDouble(Value);

            switch (Group)
            {
                case ByteGroup.Bytes:
                    return Tmp;
                case ByteGroup.KiloBytes:
                    return Tmp = Tmp / OneKiloByte;
                case ByteGroup.MegaBytes:
                    return Tmp = Tmp / OneMegaByte;
                case ByteGroup.GigaBytes:
                    return Tmp = Tmp / OneGigaByte;
                case ByteGroup.TeraBytes:
                    return Tmp = Tmp / OneTeraByte;
                default:
                    throw new NotSupportedException();
            }
        }

        public static Double ConvertMegaBytesTo(int Value, ByteGroup Group)
        {
            return ConvertMegaBytesTo(System.Convert.ToDouble(Value), Group);
        }

        public static Double ConvertMegaBytesTo(Double Value, ByteGroup Group)
        {
            switch (Group)
            {
                case ByteGroup.Bytes:
                    // Going down to smaller units multiplies, so 2 MB gives 2 * 1024 * 1024 =
                    // 2097152 bytes.
                    return Value * OneKiloByte * OneKiloByte;
                case ByteGroup.KiloBytes:
                    return Value * OneKiloByte;
                case ByteGroup.MegaBytes:
                    return Value;
                case ByteGroup.GigaBytes:
                    return Value = Value / OneKiloByte;
                case ByteGroup.TeraBytes:
                    // A terabyte holds 1024 * 1024 megabytes, so dividing by OneMegaByte turns
                    // 524288 MB into 0.5 TB.
                    return Value = Value / OneMegaByte;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
