using System;
using System.Linq;

namespace FENROBEX.Jalrino.Gateway.Utilities
{
    /// <summary>
    /// Contains functions to help with converting and parsing arrays.
    /// </summary>
    public static class ArrayHelpers
    {
        /// <summary>
        /// Converts an UInt16 value into flaot value using conversion factor
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="conversionFactor"></param>
        /// <returns></returns>
        public static float ConvertUint16(byte[] data, ref int startIndex, float conversionFactor)
        {
            // The cursor is passed by ref so that consecutive calls walk a packed record. Each
            // UInt16 read moves it forward by 2 bytes. BitConverter uses the machine's byte order,
            // which on .NET Framework is little-endian.
            var value = BitConverter.ToUInt16(data, startIndex) * conversionFactor;
            startIndex += 2;
            return value;
        }

        /// <summary>
        /// Converts an Int16 value into flaot value using conversion factor
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="conversionFactor"></param>
        /// <returns></returns>
        public static float ConvertInt16(byte[] data, ref int startIndex, float conversionFactor)
        {
            // Signed variant of the read above. A raw value of -150 with a factor of 0.01 gives
            // -1.5.
            var value = BitConverter.ToInt16(data, startIndex) * conversionFactor;
            startIndex += 2;
            return value;
        }
        /// <summary>
        /// Converts and float into a float value using given conversion factor
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="conversionFactor"></param>
        /// <returns></returns>
        public static float ConvertFloat(byte[] data, ref int startIndex, float conversionFactor)
        {
            // A float occupies 4 bytes, so the cursor moves by 4. With a factor of 1.0 the value
            // is returned unchanged.
            var value = BitConverter.ToSingle(data, startIndex) * conversionFactor;
            startIndex += 4;
            return value;
        }

        /// <summary>
        /// Used for debugging. Converts a byte array to a string version.
        /// </summary>
        /// <param name="ba"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // Produces lowercase hex pairs joined by dashes. For example, bytes 0x0A and 0xFF
            // become "0a-ff".
            return string.Join("-", ba.Select((r) => string.Format( "{0:x2}", r)));
        }

    }
}
