/*
 * Static helpers that turn raw device values into numbers and display strings and back:
 * sign-magnitude 5.11 and unsigned 1.15 fixed-point words, an offset PF code, packed serial, model
 * and version words, and big-endian byte arrays. The methods are independent and share no state
 * beyond the two scale constants used by the 5.11 methods. The encode methods reverse the matching
 * decode methods up to truncation or rounding. Except for ConvertByteArrayToUInt32, the byte-array
 * readers index fixed positions without checking the array length.
 */
namespace FENROBEX.Telbetec.Geteway.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;

    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Device.G3;

    /// <summary>数据类型转换静态类
    /// </summary>
    public static class Converters
    {
        #region 511/11数据格式转换
        /// <summary>
        /// Scale for the 11 fractional bits of 5.11: one step is 1/2048, so a raw magnitude of 2048
        /// is 1.0.
        /// </summary>
        private const double N211d = 1.0 / (1 << 11);
        private const float N211f = 1.0f / (1 << 11);
        /// <summary>
        /// Reverses the byte order in place by swapping mirrored pairs, so the caller's own array
        /// changes and nothing is returned.
        /// </summary>
        public static void EndianSwitchByteArray(byte[] Data)
        {
            byte temp;

            // Only lengths 2, 4 and 8 are reversed; any other length, including empty, matches no
            // case and leaves the array unchanged.
            switch (Data.Length)
            {
                case 2:
                    temp = Data[0];
                    Data[0] = Data[1];
                    Data[1] = temp;
                    break;

                case 4:
                    temp = Data[0];
                    Data[0] = Data[3];
                    Data[3] = temp;

                    temp = Data[1];
                    Data[1] = Data[2];
                    Data[2] = temp;
                    break;

                case 8:
                    temp = Data[0];
                    Data[0] = Data[7];
                    Data[7] = temp;

                    temp = Data[1];
                    Data[1] = Data[6];
                    Data[6] = temp;

                    temp = Data[2];
                    Data[2] = Data[5];
                    Data[5] = temp;

                    temp = Data[3];
                    Data[3] = Data[4];
                    Data[4] = temp;
                    break;
            }
        }

        /// <summary><para>5.11格式短数 -> Float。</para></summary>
        /// <param name="I"><para>数值。</para></param>
        /// <returns><para>Float值。</para></returns>
        public static float Convert511ToFloat(ushort I)
        {
            // Bit 15 is a sign flag, not two's complement, and the low 15 bits are the magnitude:
            // 0x8800 gives -(2048/2048) = -1.0 and 0x0800 gives 1.0. The largest magnitude is
            // 32767/2048, just under 16.
            if ((I & 0x8000) > 0)
            {
                return -(I & 0x7FFF) * N211f;
            }
            else
            {
                return (I & 0x7FFF) * N211f;
            }
        }
        /// <summary>
        /// Same sign-magnitude decode as Convert511ToFloat, at double precision.
        /// </summary>
        public static double Convert511ToDouble(ushort I)
        {
            if ((I & 0x8000) > 0)
            {
                return -(I & 0x7FFF) * N211d;
            }
            return (I & 0x7FFF) * N211d;
        }

        /// <summary>
        /// Encodes by splitting the absolute value into whole and fractional parts: 1.5 gives whole
        /// 1 and fraction 0.5 * 2048 = 1024, so (1 &lt;&lt; 11) | 1024 = 0x0C00, and -1.5 adds the
        /// sign bit to give 0x8C00.
        /// </summary>
        public static ushort ConvertFloatTo511(float F)
        {
            //符号位
            bool sign = F < 0;

            F = Math.Abs(F);

            //整数部分
            int intPart = (int)F;

            F -= intPart;

            F *= 1 << 11;
            // Whole parts of 16 or more do not fit the 4 integer bits, so the magnitude saturates
            // at 0x7FFF: 20.0 encodes as 0x7FFF and -20.0 as 0xFFFF.
            if (intPart >= 16)
            {
                intPart = 0x7FFF;
            }
            else
            {
                intPart <<= 11;
                // The fraction is truncated, not rounded, so any remainder below 1/2048 is lost.
                intPart |= (int)F;
            }

            if (sign)
            {
                intPart |= 0x8000;
            }

            return (ushort)intPart;
        }

        /// <summary>
        /// Double counterpart of ConvertFloatTo511, with the same truncation and the same
        /// saturation at 16.
        /// </summary>
        public static ushort ConvertDoubleTo511(double U)
        {
            //符号位
            bool sign = U < 0;

            U = Math.Abs(U);

            //整数部分
            int intPart = (int)U;

            U -= intPart;

            U *= 1 << 11;
            if (intPart >= 16)
            {
                intPart = 0x7FFF;
            }
            else
            {
                intPart <<= 11;
                intPart |= (int)U;
            }
            if (sign)
            {
                intPart |= 0x8000;
            }

            return (ushort)intPart;
        }
        #endregion

        #region 1.15数据格式转换

        /// <summary>1.15格式转换成float</summary>
        /// <param name="I">数值</param>
        /// <returns>返回float valu</returns>
        public static float Convert115ToFloat(ushort I)
        {
            // Unsigned 1.15: bit 15 adds a whole 1 rather than a sign, and the low 15 bits are a
            // fraction in 1/32768 steps. So 0xC000 gives 1 + 16384/32768 = 1.5, and results lie in
            // [0, 2).
            return ((I & 0x8000) >> 15) + (I & 0x7FFF) / 32768f;
        }

        public static double Convert115ToDouble(ushort I)
        {
            return ((I & 0x8000) >> 15) + (I & 0x7FFF) / 32768d;
        }

        /// <summary>1.15格式转换成ushort</summary>
        /// <param name="U">待转换值</param> 
        /// <returns>返回ushort值</returns>
        public static ushort ConvertDoubleTo115(double U)
        {
            // Scales by 32768 and rounds with Math.Round's default to-even midpoint rule, so 1.5
            // gives 49152 = 0xC000; only inputs from 0 to just under 2 land in the 16-bit range.
            return (ushort)Math.Round(U * (1 << 15));
        }

        /// <summary>1.15格式转换成ushort</summary>
        /// <param name="U">待转换值</param> 
        /// <returns>返回ushort值</returns>
        public static ushort ConvertFloatTo115(float U)
        {
            // The scaled float widens to double for Math.Round, so the float version follows the
            // same rounding rule.
            return (ushort)Math.Round(U * (1 << 15));
        }

        #endregion

        #region PF
        /// <summary>将实时数据的ushort PF值转换为float
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        public static FENROBEXValue<float> ConvertPFToFloat(BaseValue pf)
        {
            // The argument must actually be an FENROBEXValue<ushort>, because the "as" cast gives
            // null for any other type.
            float tempPF = (pf as FENROBEXValue<ushort>).Value;
            // Decodes the raw code as 71 + (raw - 2) / 2 in half-unit steps: raw 2 gives 71, raw 3
            // gives 71.5 and raw 10 gives 75.
            tempPF = tempPF - 2;
            tempPF = tempPF / 2;

            return new FENROBEXValue<float>((71f + tempPF), FENROBEXType.PF);
        }

        /// <summary>将float数据转换为实时数据需要的ushort
        /// 
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        public static ushort ConvertPfToUshort(BaseValue pf)
        {
            // Requires an FENROBEXValue<float>; any other type makes the as cast null, and reading
            // Value then throws.
            float tempValue = (pf as FENROBEXValue<float>).Value;
            // Inverse of ConvertPFToFloat: 75 gives (75 - 71) * 2 + 2 = 10. The ushort cast
            // truncates, so 75.3 gives 10.6 and then 10.
            tempValue = (tempValue - 71f) * 2f + 2f;
            return (ushort)tempValue;
        }
        #endregion

        #region 数据格式转换

        /// <summary>Convert Image object to byte array
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static byte[] ImageToByte2(Image img)
        {
            byte[] byteArray = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                // The returned bytes are always BMP-encoded, whatever format img holds.
                img.Save(stream, ImageFormat.Bmp);
                byteArray = stream.ToArray();
            }
            return byteArray;
        }

        public static string ConvertSerialNumber(uint Serial)
        {
            // Zero yields an empty string instead of a formatted serial.
            if (Serial == 0) return string.Empty;
            StringBuilder sb = new StringBuilder();
            // Builds three fields: bits 14 to 31 shifted down by 12 with the low two bits cleared,
            // in hex; bits 4 to 13 as three decimal digits; and the low nibble in hex. Serial
            // 0x405A gives "4", then 0x405 & 1023 = 5 as "005", then "A", so the result is
            // "4005A".
            sb.AppendFormat("{0:X}", (Serial >> 12) & 0xFFFFC);
            // The 10-bit field can reach 1023, so the modulo folds 1000 to 1023 back to 000 to 023
            // to keep three digits.
            sb.AppendFormat("{0:000}", (((Serial >> 4) & 1023) + 1000) % 1000);
            sb.AppendFormat("{0:X}", Serial & 0xF);
            return sb.ToString();
        }

        /// <summary>转换Module code
        /// </summary>
        /// <param name="code">整型数据</param>
        /// <returns>字符串</returns>
        public static string ConvertModelCode(uint code)
        {
            // Zero yields an empty string.
            if (code == 0) return string.Empty;
            StringBuilder sb = new StringBuilder();

            // The top 4 bits become the product type's enum string. Then follow bits 24-27 as a
            // decimal, bits 20-23 padded to two digits and bits 14-15, with no separators, and
            // then a dash and bits 12-13.
            sb.Append((G3ProductTypeEnum)(code >> 28));
            sb.Append((code >> 24) & 0xF);
            sb.AppendFormat("{0:D2}", (code >> 20) & 0xF);
            sb.Append((code >> 14) & 0x3);
            sb.Append('-');
            sb.Append((code >> 12) & 0x3);

            // Each 6-bit suffix field adds a letter only when it is non-zero; 2 maps to 'B' and 3
            // maps to 'C'.
            uint t = (code >> 6) & 0x3F;
            if (t != 0) sb.Append((char)(66 + (t - 2)));

            t = code & 0x3F;
            if (t != 0) sb.Append((char)(66 + (t - 2)));

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same fields as ConvertModelCode without the product type or letters, joined by
        /// " | ": bits 24-27 = 1, bits 20-23 = 3 and the rest zero give "1 | 03 | 0 | 0".
        /// </summary>
        public static string ConvertHwVersion(uint code)
        {
            if (code == 0) return string.Empty;
            StringBuilder sb = new StringBuilder();

            sb.Append((code >> 24) & 0xF);
            sb.Append(" | ");
            sb.AppendFormat("{0:D2}", (code >> 20) & 0xF);
            sb.Append(" | ");
            sb.Append((code >> 14) & 0x3);
            sb.Append(" | ");
            sb.Append((code >> 12) & 0x3);
            return sb.ToString();
        }        

        public static string ConvertFwVersion(byte[] versionByteArray)
        {
            string fwCrntSW0 = versionByteArray[0].ToString("X");
            string fwCrntSW1 = versionByteArray[1].ToString("X");
            string fwCrntSW2 = versionByteArray[2].ToString("X2") + versionByteArray[3].ToString("X2");

            string fwCrntSWFinal;
            if (fwCrntSW0.Length > 1)
                fwCrntSWFinal = fwCrntSW0[0] + "." + fwCrntSW0[1];
            else
                fwCrntSWFinal = fwCrntSW0;
            fwCrntSWFinal += ".";

            if (fwCrntSW1.Length > 1)
            {
                fwCrntSWFinal += fwCrntSW1[0] + "." + fwCrntSW1[1];
            }
            else
            {
                fwCrntSWFinal += "0." + fwCrntSW1[0];
            }
            fwCrntSWFinal += " " + fwCrntSW2;
            return fwCrntSWFinal;
        }

        /// <summary>2位字节转换为ushort
        /// </summary>
        /// <param name="paramValueByte"></param>
        /// <returns></returns>
        public static ushort ConvertByteArrToUShort(byte[] paramValueByte)
        {
            // Big-endian: byte 0 is the high byte, so {0x12, 0x34} gives 0x1234; only the first
            // two bytes are read.
            return (ushort)((paramValueByte[0] << 8) + paramValueByte[1]);
        }

        /// <summary>带符号的byte[]转换为short
        /// </summary>
        /// <param name="paramValueByte"></param>
        /// <returns></returns>
        public static short ConvertSignedByteArrToShort(byte[] paramValueByte)
        {
            // Same big-endian read, but the short cast, in the default unchecked context, makes
            // bit 15 the sign: {0xFF, 0xFE} is 65534, which becomes -2.
            return (short)((paramValueByte[0] << 8) + paramValueByte[1]);
        }

        public static uint ConvertByteArrayToUInt32(byte[] paramValueByte)
        {
            // Arrays shorter than 4 return 0, which cannot be told apart from four zero bytes;
            // bytes after the first 4 are ignored.
            if (paramValueByte.Length < 4)
            {
                return 0;
            }

            uint result = 0;
            for (int i = 0; i < 4; i++)
            {
                // Shifting before each add gives big-endian order: {0x01, 0x02, 0x03, 0x04} gives
                // 0x01020304.
                result <<= 8;
                result += paramValueByte[i];
            }
            return result;
        }

        /// <summary>4位字节转换为uint
        /// </summary>
        /// <param name="paramValueByte">4位byte数组</param>
        /// <returns></returns>
        public static uint ConvertByteArrToUInt(byte[] paramValueByte)
        {
            // Addition binds tighter than shift, so the sum of the first three bytes is still
            // shifted by 8 before byte 3 is added. The result matches ConvertByteArrayToUInt32,
            // but there is no length check.
            return (((((uint)paramValueByte[0] << 8) + paramValueByte[1]) << 8) + paramValueByte[2] << 8) + paramValueByte[3];
        }

        /// <summary>Convert UInt16 to byte array bigendian
        /// </summary>
        /// <param name="input">To be converted Uint16 value</param>
        /// <returns>byte array with UInt16 value converted</returns>
        public static byte[] ConvertUint16ToByteArray(UInt16 input)
        {
            List<byte> byteData = new List<byte>();
            // BitConverter returns host byte order, and taking index 1 then index 0 reverses it;
            // on a little-endian host, 0x1234 gives {0x12, 0x34}.
            byte[] array = BitConverter.GetBytes(input);
            byteData.Add(array[1]);
            byteData.Add(array[0]);
            return byteData.ToArray();
        }

        /// <summary>Convert UInt32 to byte array bigendian
        /// </summary>
        /// <param name="input">To be converted Uint32 value</param>
        /// <returns>byte array with UInt32 value converted</returns>
        public static byte[] ConvertUint32ToByteArray(UInt32 input)
        {
            List<byte> byteData = new List<byte>();
            // Same reversal for four bytes: on a little-endian host, 0x01020304 gives {0x01, 0x02,
            // 0x03, 0x04}.
            byte[] array = BitConverter.GetBytes(input);
            byteData.Add(array[3]);
            byteData.Add(array[2]);
            byteData.Add(array[1]);
            byteData.Add(array[0]);
            return byteData.ToArray();
        }
        #endregion
    }
}
