/*
 * Reverses the byte order of a primitive value in place, with one overload for each numeric type
 * from 16-bit to 64-bit. Each overload turns the value into its native byte array with
 * BitConverter, reverses that array and reads it back into the same variable, so calling it twice
 * restores the original. The swap works on the raw bits, so for float and double the result is a
 * reinterpreted bit pattern, not a numerically related value.
 */
using System;
using System.Linq;
using System.Text;

namespace FENROBEX.PQZIP
{
    static class EndianConverters
    {
        internal static void Convert(ref short Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            // For an int holding 0x11223344 the reversed bytes read back as 0x44332211, and a
            // short 0x0102 becomes 0x0201.
            Array.Reverse(toConvert);
            Value = BitConverter.ToInt16(toConvert, 0);
        }

        internal static void Convert(ref ushort Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToUInt16(toConvert, 0);
        }

        internal static void Convert(ref int Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToInt32(toConvert, 0);
        }

        internal static void Convert(ref uint Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToUInt32(toConvert, 0);
        }

        internal static void Convert(ref long Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToInt64(toConvert, 0);
        }

        internal static void Convert(ref ulong Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToUInt64(toConvert, 0);
        }

        internal static void Convert(ref float Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToSingle(toConvert, 0);
        }

        internal static void Convert(ref double Value)
        {
            byte[] toConvert = BitConverter.GetBytes(Value);
            Array.Reverse(toConvert);
            Value = BitConverter.ToDouble(toConvert, 0);
        }
    }
}
