/*
 * Turns raw Modbus register data into typed values, and builds and checks Modbus TCP frames. A
 * reply arrives either as a hex string or as bytes. ConvertToDecimalValue reorders a hex string by
 * byte and word order and parses it into bytes, and ReorderBytes reorders a byte array.
 * ToBaseValue then decodes the bytes by device type and scale factor, and
 * ConvertToParamTypeInScada casts scalar results to the SCADA type. The TestException overloads
 * look for a function code with its high bit set and throw with the ModbusExceptionEnum name of
 * the exception code. BuildTCPReadRequest and BuildTCPWriteRequest produce MBAP-headed requests
 * with big-endian fields, and ParsePhasorAmplitudeValue picks one amplitude and angle pair out of
 * a float list by phase.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Modbus.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.MathProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace FENROBEX.Modbus
{
    /// <summary>
    /// Holds no fields, so each method depends only on its arguments and no call order is needed.
    /// </summary>
    public static class ModbusGatewayUtils
    {
        /// <summary>
        /// Returns the amplitude and angle of one phasor, chosen by the parameter's Phase, from the
        /// float list in the first element of values. It reads a FENROBEXValue of
        /// ListValuesContainer&lt;float&gt;, which is the shape ToBaseValue returns for BinaryArray
        /// parameters.
        /// </summary>
        public static FENROBEX.Data.Common.Values.BaseValue ParsePhasorAmplitudeValue(FENROBEX.Data.Measurements.MeasurementParameterBase pqzParam, IEnumerable<BaseValue> values, bool isDegreesUnits)
        {
            ListValuesContainer<float> converted = new FENROBEX.Data.Common.Values.ListValuesContainer<float>();
            List<float> vals = new List<float>();
            // First() throws InvalidOperationException on an empty sequence; only the first
            // element is used and any further elements are ignored.
            BaseValue val = values.First();
            if (val != null)
            {
               var pVal = val as FENROBEXValue<ListValuesContainer<float>>;
                // Any other value type leaves vals null.
                vals = pVal != null ? pVal.Value.ToList() : null;

                // Parameters of any other type, and phases without a case below, fall through and
                // yield an empty container.
                var pqzComplex = pqzParam as NetworkFeederMeasurementParameter;

                if (pqzComplex != null)
                {
                    switch (pqzComplex.Phase)
                    {
                        // Each phase owns a pair in the flat list: the amplitude is at index 2k
                        // and the angle at 2k+1. UV1G reads 0 and 1, and NegDir_Current reads 26
                        // and 27, so the list needs at least 28 entries for the last case. When
                        // isDegreesUnits is true only the angle is converted to radians (180
                        // becomes about 3.14159); the amplitude is copied unchanged.
                        case PhaseMeasurementEnum.UV1G:
                            converted.Add(vals[0]);
                            converted.Add(!isDegreesUnits ? vals[1] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[1]));
                            break;
                        case PhaseMeasurementEnum.UV2G:
                            converted.Add(vals[2]);
                            converted.Add(!isDegreesUnits ? vals[3] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[3]));
                            break;
                        case PhaseMeasurementEnum.UV3G:
                            converted.Add(vals[4]);
                            converted.Add(!isDegreesUnits ? vals[5] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[5]));
                            break;
                        case PhaseMeasurementEnum.UVN:
                            converted.Add(vals[6]);
                            converted.Add(!isDegreesUnits ? vals[7] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[7]));
                            break;
                        case PhaseMeasurementEnum.PosDir_Voltage:
                            converted.Add(vals[8]);
                            converted.Add(!isDegreesUnits ? vals[9] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[9]));
                            break;
                        case PhaseMeasurementEnum.NegDir_Voltage:
                            converted.Add(vals[10]);
                            converted.Add(!isDegreesUnits ? vals[11] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[11]));
                            break;
                        case PhaseMeasurementEnum.ZeroDir_Voltage:
                            converted.Add(vals[12]);
                            converted.Add(!isDegreesUnits ? vals[13] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[13]));
                            break;
                        case PhaseMeasurementEnum.Dif2to1_Voltage:
                            converted.Add(vals[14]);
                            converted.Add(!isDegreesUnits ? vals[15] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[15]));
                            break;
                        case PhaseMeasurementEnum.UI1: 
                            converted.Add(vals[16]);
                            converted.Add(!isDegreesUnits ? vals[17] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[17]));
                            break;
                        case PhaseMeasurementEnum.UI2:
                            converted.Add(vals[18]);
                            converted.Add(!isDegreesUnits ? vals[19] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[19]));
                            break;
                        case PhaseMeasurementEnum.UI3:
                            converted.Add(vals[20]);
                            converted.Add(!isDegreesUnits ? vals[21] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[21]));
                            break;
                        case PhaseMeasurementEnum.UIN:
                            converted.Add(vals[22]);
                            converted.Add(!isDegreesUnits ? vals[23] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[23]));
                            break;
                        case PhaseMeasurementEnum.PosDir_Current:
                            converted.Add(vals[24]);
                            converted.Add(!isDegreesUnits ? vals[25] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[25]));
                            break;
                        case PhaseMeasurementEnum.NegDir_Current:
                            converted.Add(vals[26]);
                            converted.Add(!isDegreesUnits ? vals[27] : (float)AngleUtility.ConvertAngleFromDegreesToRadians(vals[27]));
                            break;
                        default:
                            break;
                    }  
                }
            }
            // The result always has type BinaryArray and default status, holding either two floats
            // (amplitude, then angle) or none.
            var paramValue = new FENROBEX.Data.Common.Values.BaseDataValue<ListValuesContainer<float>>(converted, FENROBEXType.BinaryArray, default(DataValueStatus));
            return paramValue;
        }

        /// <summary>
        /// Left-pads with '0' to at least four hex digits, that is, one 16-bit register: "1A"
        /// becomes "001A". Strings of four or more characters are returned unchanged.
        /// </summary>
        public static string Build4Bytes(string Hexa)
        {
            return Hexa.PadLeft(4,'0');
        }
        /// <summary>
        /// Reverses the order of two-character byte pairs across the whole string, so "AABBCCDD"
        /// becomes "DDCCBBAA". The loop walks back from the last pair, so with an odd length the
        /// first character is not copied.
        /// </summary>
        public static string ConvertHexPlacesInByte(string hex)
        {
            int length = hex.Length;
            string res = "";
            for (int i = length - 2; i >= 0; i -= 2)
            {
                res += hex.Substring(i, 2);
            }
            return res;
        }

        /// <summary>
        /// Reverses the order of four-character (one register) groups, so "AABBCCDD" becomes
        /// "CCDDAABB"; the bytes inside each group keep their order. Leading characters left over
        /// when the length is not a multiple of four are not copied.
        /// </summary>
        public static string ConvertHexPlacesInWord(string hex)
        {
            int length = hex.Length;
            string res = "";
            for (int i = length - 4; i >= 0; i -= 4)
            {
                res += hex.Substring(i, 4);
            }
            return res;
        }

        /// <summary>
        /// Parses each two-character pair as a base-16 byte, so "1A00" gives {0x1A, 0x00}.
        /// Convert.ToByte throws FormatException on a non-hex pair, and an odd length makes the
        /// final Substring throw.
        /// </summary>
        public static byte[] ToByteArray(String hexString)
        {
            byte[] retval = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
                retval[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            return retval;
        }

        /// <summary>
        /// Pads to one register, swaps its two bytes and parses, so the low byte comes first: "1A"
        /// -&gt; "001A" -&gt; "1A00" -&gt; {0x1A, 0x00}. Input longer than four digits is
        /// byte-reversed as a whole.
        /// </summary>
        public static byte[] ConvertHexToByteArray(string HexValue)
        {
            string byte4Builder = Build4Bytes(HexValue);
            byte4Builder = ConvertHexPlacesInByte(byte4Builder);
            return ToByteArray(byte4Builder);
        }


        //Modbus used in monitoring
        public static void TestException(string AnsToTest, int FunctionCode)
        {
            //are there an exception ?
            string s = AnsToTest.Substring(14, 4);
            // Characters 14 to 17 hold bytes 7 and 8 of a hex-encoded frame, the same positions
            // the byte-array overload reads. s1 is the returned function code and s2 the exception
            // code. An exception reply echoes the function code with its high bit set, so function
            // 3 comes back as "83" and function 4 as "84".
            string s1 = s.Substring(0, 2);
            bool Flag = false;
            // Only function codes 3 and 4 are checked; for any other code the method returns
            // without throwing.
            switch (FunctionCode)
            {
                case 3:
                    if (s1.Equals("83"))
                    {
                        Flag = true;
                    }
                    break;
                case 4:
                    if (s1.Equals("84"))
                    {
                        Flag = true;
                    }
                    break;
            }
            if (Flag)
            {
                string s2 = s.Substring(2, 2);
                // The message is the enum name for the code, such as
                // GatewayTargetDeviceFailedToResponse for "0B", or empty for a code without a
                // case.
                string ExceptionMessageToThrow = GetExceptionMessage(s2);
                throw new Exception(ExceptionMessageToThrow);
            }
        }

        /// <summary>
        /// Same check on a raw Modbus TCP reply. After the seven-byte MBAP header, index 7 holds
        /// the function code (where BuildTCPReadRequest puts it) and index 8 the exception code.
        /// The array needs eight bytes for functions 3 and 4, and nine when it is an exception
        /// reply.
        /// </summary>
        public static void TestException(byte[] response, int FunctionCode)
        {
            byte fcPos = 7;
            byte err = 8;
            bool Flag = false;

            switch (FunctionCode)
            {
                case 3:
                    if (response[fcPos] == 0x83)
                    {
                        Flag = true;
                    }
                    break;
                case 4:
                    if (response[fcPos] == 0x84)
                    {
                        Flag = true;
                    }
                    break;
            }
            if (Flag)
            {
                string ExceptionMessageToThrow = GetExceptionMessage(response[err]);
                throw new Exception(ExceptionMessageToThrow);
            }
        }

        /// <summary>
        /// Checks a frame whose byte 0 is the unit id and byte 1 the function code, with no MBAP
        /// header. Any function code with the 0x80 bit set counts as an exception, not just 3 and
        /// 4.
        /// </summary>
        public static void TestException(byte[] response)
        {
            // check if received exception response
            if ((response[1] & 0x80) == 0x80)
            {
                // X2 gives two uppercase hex digits, so 0x0A becomes "0A" and matches the
                // uppercase cases of the string table.
                string exceptionTypeStr = response[2].ToString("X2");
                string ExceptionMessageToThrow = GetExceptionMessage(exceptionTypeStr);
                throw new Exception(ExceptionMessageToThrow);
            }
        }


        /// <summary>
        /// Maps a two-digit hex exception code to its ModbusExceptionEnum name. Matching is exact
        /// and case-sensitive, so "0a" and the unlisted "09" both give an empty string.
        /// </summary>
        private static string GetExceptionMessage(string exceptionTypeSTR)
        {
            string Exceptiontype;
            switch (exceptionTypeSTR)
            {
                case "01":
                    Exceptiontype = ModbusExceptionEnum.IllegalFunction.ToString();
                    break;
                case "02":
                    Exceptiontype = ModbusExceptionEnum.IllegalDataAddress.ToString();
                    break;
                case "03":
                    Exceptiontype = ModbusExceptionEnum.IllegalDataValue.ToString();
                    break;
                case "04":
                    Exceptiontype = ModbusExceptionEnum.SlaveDeviceFailure.ToString();
                    break;
                case "05":
                    Exceptiontype = ModbusExceptionEnum.Acknowledge.ToString();
                    break;
                case "06":
                    Exceptiontype = ModbusExceptionEnum.SlaveDeviceBusy.ToString();
                    break;
                case "07":
                    Exceptiontype = ModbusExceptionEnum.NegativeAcknowledge.ToString();
                    break;
                case "08":
                    Exceptiontype = ModbusExceptionEnum.MemoryParityError.ToString();
                    break;
                case "0A":
                    Exceptiontype = ModbusExceptionEnum.GatewayPathUnavailable.ToString();
                    break;
                case "0B":
                    Exceptiontype = ModbusExceptionEnum.GatewayTargetDeviceFailedToResponse.ToString();
                    break;
                default:
                    Exceptiontype = "";
                    break;
            }
            return Exceptiontype;
        }

        /// <summary>
        /// Byte-keyed twin of the string table with the same codes; any other value, including
        /// 0x09, gives an empty string.
        /// </summary>
        private static string GetExceptionMessage(byte exceptionType)
        {
            string Exceptiontype;
            switch (exceptionType)
            {
                case 0x01:
                    Exceptiontype = ModbusExceptionEnum.IllegalFunction.ToString();
                    break;
                case 0x02:
                    Exceptiontype = ModbusExceptionEnum.IllegalDataAddress.ToString();
                    break;
                case 0x03:
                    Exceptiontype = ModbusExceptionEnum.IllegalDataValue.ToString();
                    break;
                case 0x04:
                    Exceptiontype = ModbusExceptionEnum.SlaveDeviceFailure.ToString();
                    break;
                case 0x05:
                    Exceptiontype = ModbusExceptionEnum.Acknowledge.ToString();
                    break;
                case 0x06:
                    Exceptiontype = ModbusExceptionEnum.SlaveDeviceBusy.ToString();
                    break;
                case 0x07:
                    Exceptiontype = ModbusExceptionEnum.NegativeAcknowledge.ToString();
                    break;
                case 0x08:
                    Exceptiontype = ModbusExceptionEnum.MemoryParityError.ToString();
                    break;
                case 0x0A:
                    Exceptiontype = ModbusExceptionEnum.GatewayPathUnavailable.ToString();
                    break;
                case 0x0B:
                    Exceptiontype = ModbusExceptionEnum.GatewayTargetDeviceFailedToResponse.ToString();
                    break;
                default:
                    Exceptiontype = "";
                    break;
            }
            return Exceptiontype;
        }


        /// <summary>
        /// Decodes one parameter's bytes by its device type and scales them by factor. Scalar reads
        /// use BitConverter, which takes the machine byte order (little-endian on common hosts), so
        /// the data must already be reordered, as ConvertToDecimalValue does. Scalar results go on
        /// to ConvertToParamTypeInScada; array types and UNKNOWN return directly and ignore
        /// paramTypeInScada.
        /// </summary>
        public static BaseValue ToBaseValue(byte[] data, FENROBEXType paramType, FENROBEXType paramTypeInScada, float factor, int numOfBytesInParam)
        {
            double valueToConvert;
            switch (paramType)
            {
                case FENROBEXType.Bool:
                    // The first byte is taken as is and factor is not applied.
                    byte boolTemp = (byte)data[0];
                   
                    valueToConvert = boolTemp;
                    break;
                case FENROBEXType.INT2:
                    short s = BitConverter.ToInt16(data, 0);
                    // A short times a float is computed in single precision before widening to
                    // double: -200 with factor 0.1 gives about -20.
                    valueToConvert = s * factor;
                    break;
                case FENROBEXType.UINT2:
                    ushort us = BitConverter.ToUInt16(data, 0);
                    valueToConvert = us * factor;
                   
                    break;
                case FENROBEXType.INT4:
                    // The product is a float, which holds integers exactly only up to 2^24 in
                    // magnitude; the same holds for the UINT4 and INT8 cases.
                    int n = BitConverter.ToInt32(data, 0);
                    valueToConvert = n * factor;
                    break;
                case FENROBEXType.UINT4:
                    uint ui = BitConverter.ToUInt32(data, 0);
                    valueToConvert = ui * factor;
                    break;
                case FENROBEXType.INT8:
                    long l = BitConverter.ToInt64(data, 0);
                    valueToConvert = l * factor;
                    break;
                case FENROBEXType.UnsignedFloatGenericFormat_0_1:
                    float fl = BitConverter.ToSingle(data, 0);
                    fl *= factor;
                    // After scaling, values beyond ±1 are reflected back about ±1: 1.2 becomes 0.8
                    // and -1.3 becomes -0.7. Values in [-1, 1] pass unchanged.
                    if (fl > 1)
                        valueToConvert = (2) - fl;
                    else if (fl < -1)
                        valueToConvert = (-2) - fl;
                    else if (Math.Abs(fl) == 1)
                        valueToConvert = fl;
                    else
                        valueToConvert = fl;
                    break;
                case FENROBEXType.REAL4:
                    float float1 = BitConverter.ToSingle(data, 0);
                    valueToConvert = float1 * factor;
                    break;
                case FENROBEXType.REAL8:
                    double d = BitConverter.ToDouble(data, 0);
                    valueToConvert = d * factor;
                    break;
                case FENROBEXType.ToDoWaveData:                    
                    short s2 = BitConverter.ToInt16(data, 0);
                    short s1 = BitConverter.ToInt16(data, 2);
                    // The word at offset 2 counts ten-thousands and the word at offset 0 counts
                    // units, so s1 = 5 and s2 = 1234 give 51234 before factor is applied.
                    int f = s1 * 10000 + s2;
                    valueToConvert = f * factor;
                   break;
                case FENROBEXType.UNKNOWN:
                    return new NoValue(FENROBEXType.UNKNOWN);
                case FENROBEXType.STRING:
                case FENROBEXType.BinaryArray:
                    List<float> flList = new List<float>();

                    // Reads a float at offsets 0, 4, 8 and so on while the offset is below
                    // numOfBytesInParam, scaling each one. Each read needs four bytes of data at
                    // that offset.
                    for (int i = 0; i < numOfBytesInParam; i = i + 4)
                    {
                        float tempFl = BitConverter.ToSingle(data, i);
                        tempFl = (float)(tempFl * factor);
                        flList.Add(tempFl);
                    }
                    // The list is reversed so the float with the highest offset comes first:
                    // floats a, b, c become c, b, a. STRING parameters also come back typed
                    // BinaryArray.
                    flList.Reverse();
                    ListValuesContainer<float> converted = new ListValuesContainer<float>(flList);
                    return new FENROBEXValue<ListValuesContainer<float>>(converted, FENROBEXType.BinaryArray);
                case FENROBEXType.Int64Array:
                    List<byte> bList = data.ToList();
                    // The bytes are reversed and returned without scaling, typed Int64Array.
                    bList.Reverse();

                    ListValuesContainer<byte> bConverted = new ListValuesContainer<byte>(bList);
                    return new FENROBEXValue<ListValuesContainer<byte>>(bConverted, FENROBEXType.Int64Array);

                default:
                    // Types without a case here, such as UINT1, UINT8 or BOOL, throw
                    // NotSupportedException.
                    throw new NotSupportedException("Not Supported Type " + paramType.ToString());

            }
            return ConvertToParamTypeInScada(valueToConvert, paramTypeInScada);
        }


        /// <summary>
        /// Reorders a hex register string into the byte order BitConverter expects, parses it and
        /// hands the bytes to ToBaseValue. The order of the two swaps matters, because the word
        /// swap works on the result of the byte swap.
        /// </summary>
        public static BaseValue ConvertToDecimalValue(string RegisterValueInHexa, FENROBEXType ParameterType, float factor, bool isHighByteFirst, bool isHighWordFirst, int numberOfBytesInOneParamAnswer, FENROBEXType paramTypeInScada)
        {
            // With isHighByteFirst the byte pairs of the whole string are reversed. "AABBCCDD"
            // becomes "DDCCBBAA", which BitConverter on a little-endian host reads back as
            // 0xAABBCCDD.
            if (isHighByteFirst)
                RegisterValueInHexa = ConvertHexPlacesInByte(RegisterValueInHexa);

            // When isHighWordFirst is false the four-digit groups are reversed next. "AABBCCDD"
            // alone becomes "CCDDAABB"; after the byte swap it goes "AABBCCDD" -> "DDCCBBAA" ->
            // "BBAADDCC".
            if (!isHighWordFirst)
                RegisterValueInHexa = ConvertHexPlacesInWord(RegisterValueInHexa);


            byte[] dataTemp = ModbusGatewayUtils.ToByteArray(RegisterValueInHexa);

            return ToBaseValue(dataTemp, ParameterType, paramTypeInScada, factor, numberOfBytesInOneParamAnswer);
        }

        /// <summary>
        /// Reorders a bytes array according to the endianness specifications
        /// </summary>
        /// <param name="data"> the bytes array</param>
        /// <param name="isHighWordFirst"> bytes endianness</param>
        /// <param name="isHighByteFirst"> bits endianness</param>
        /// <returns> a new reordered bytes array</returns>
        public static byte[] ReorderBytes(byte[] data, bool isHighWordFirst, bool isHighByteFirst)
        {
            // Only the capacity is set; retVal starts empty and collects the reordered bytes.
            var retVal = new List<byte>(data.Length);

            // With both flags the whole array is reversed: {1,2,3,4} gives {4,3,2,1}.
            if (isHighByteFirst && isHighWordFirst)
            {
                retVal.AddRange(data);

                return retVal.AsEnumerable().Reverse().ToArray();
            }
            // With only isHighWordFirst, the two 2-byte halves of each 4-byte group swap:
            // {1,2,3,4} gives {3,4,1,2}. The length is expected to be a multiple of four. Unlike
            // in ConvertToDecimalValue, here the word swap happens when the flag is true.
            if (isHighWordFirst && data.Length >= 4)
            {
                for (int i = 0; i < data.Length; i += 4)
                {

                    var word = data.SubArray<byte>(i, 4);

                    retVal.AddRange(word.SubArray<byte>(2, 2));
                    retVal.AddRange(word.SubArray<byte>(0, 2));

                }

                return retVal.ToArray();
            }
            // With only isHighByteFirst, the bytes swap inside each pair: {1,2,3,4} gives
            // {2,1,4,3}.
            if (isHighByteFirst && data.Length >= 2)
            {
                for (int i = 0; i < data.Length; i += 2)
                {

                    retVal.AddRange(data.SubArray(i, 2).Reverse());

                }

                return retVal.ToArray();

            }

            // With neither flag, or an array too short for its branch, the input array itself is
            // returned rather than a new one.
            return data;

        }
        /// <summary>
        /// Casts the decoded double to the SCADA type and wraps it. Integral casts drop the
        /// fraction toward zero (3.7 gives 3, -3.7 gives -3), and values outside the target range
        /// are not checked here. Bool keeps a byte, while BOOL keeps a bool that is true only above
        /// zero. STRING uses double.ToString in the current culture. Array types throw
        /// NotSupportedException.
        /// </summary>
        private static BaseValue ConvertToParamTypeInScada(double value, FENROBEXType paramTypeInScada)
        {
            {
                switch (paramTypeInScada)
                {
                    case FENROBEXType.UNKNOWN:
                        return new NoValue(FENROBEXType.UNKNOWN);
                    case FENROBEXType.Bool:
                        var valueToConvertBool = (byte)value;
                        return new FENROBEXValue<byte>(valueToConvertBool, FENROBEXType.Bool);
                    case FENROBEXType.UINT1:
                        var valueToConvertByte = (byte)value;
                        return new FENROBEXValue<byte>(valueToConvertByte, FENROBEXType.UINT1);
                    case FENROBEXType.INT2:
                        var valueToConvertInt16 = (short)value;
                        return new FENROBEXValue<short>(valueToConvertInt16, FENROBEXType.INT2);
                    case FENROBEXType.UINT2:
                        var valueToConvertUInt16 = (ushort)value;
                        return new FENROBEXValue<ushort>(valueToConvertUInt16, FENROBEXType.UINT2);
                    case FENROBEXType.INT4:
                        var valueToConvertInt32 = (int)value;
                        return new FENROBEXValue<int>(valueToConvertInt32, FENROBEXType.INT4);
                    case FENROBEXType.UINT4:
                        var valueToConvertUInt32 = (uint)value;
                        return new FENROBEXValue<uint>(valueToConvertUInt32, FENROBEXType.UINT4);
                    case FENROBEXType.INT8:
                        var valueToConvertInt64 = (long)value;
                        return new FENROBEXValue<long>(valueToConvertInt64, FENROBEXType.INT8);
                    case FENROBEXType.UINT8:
                        var valueToConvertUInt64 = (ulong)value;
                        return new FENROBEXValue<ulong>(valueToConvertUInt64, FENROBEXType.UINT8);
                    case FENROBEXType.REAL4:
                        var valueToConvertFloat = (float)value;
                        return new FENROBEXValue<float>(valueToConvertFloat, FENROBEXType.REAL4);
                    case FENROBEXType.REAL8:
                        return new FENROBEXValue<double>(value, FENROBEXType.REAL8);
                    case FENROBEXType.STRING:
                        var valueToConvertString = value.ToString();
                        return new FENROBEXValue<string>(valueToConvertString, FENROBEXType.STRING);
                    case FENROBEXType.BOOL:
                        bool valueToConvertBoolean = value > 0;
                        return new FENROBEXValue<bool>(valueToConvertBoolean, FENROBEXType.BOOL);
                    default:
                        throw new NotSupportedException("Not Supported Type " + paramTypeInScada.ToString());

                }
            }
        }

        /// <summary>
        /// Builds the 12-byte Modbus TCP request: a 7-byte MBAP header (transaction id, protocol id
        /// 0, length 6, unit id), then the function code, start address and register count. All
        /// multi-byte fields are big-endian. BitConverter.GetBytes returns host order, so writing
        /// index 1 first puts the high byte first on a little-endian host: counter 0x0102 gives
        /// req[0]=0x01 and req[1]=0x02.
        /// </summary>
        public static byte[] BuildTCPReadRequest(int startAddress, int numOfRegisters, int functionCode, UInt16 requestCounter, int slaveID)
        {
            var req = new byte[12];

            var mbapCounter = BitConverter.GetBytes(requestCounter); //this is based on counter, not on a specific id
            // Casting to UInt16 keeps only the low 16 bits, so 70000 becomes 4464; the same holds
            // for numOfRegisters.
            var sAddr = BitConverter.GetBytes((UInt16)startAddress);
            var noOfPoints = BitConverter.GetBytes((UInt16)numOfRegisters);

            req[0] = mbapCounter[1];
            req[1] = mbapCounter[0];
            req[2] = 0x00; // constant

            req[3] = 0x00; // constant
            req[4] = 0x00; // constant
            req[5] = 6; // 1 byte slaveid, 1 byte functioncode, 2 bytes start address, 2 bytes nunber of returned register

            //to keep common notation the next info is the same as a general application data:
            req[6] = (byte)slaveID;
            req[7] = (byte)functionCode;
            req[8] = sAddr[1];
            req[9] = sAddr[0];
            req[10] = noOfPoints[1];
            req[11] = noOfPoints[0];

            return req;
        }

        /// <summary>
        /// Builds a write frame of 13 + n bytes for n data bytes, with the transaction id always
        /// zero. For example, 4 data bytes give a length field of 11, a register count of 2, a byte
        /// count of 4 and a 17-byte frame.
        /// </summary>
        public static byte[] BuildTCPWriteRequest(int startAddress, byte[] byteValue, int slaveID)
        {
            // [0..1] mbap ID, is not used
            // [2..3] mbap pcol, is not used
            // [4,5] size: content over this field

            //Function code 16 (dec) tells the server to write.
            //Starting address tells the server the address to start writing from. 
            //Quantity of registers tells the server the number of addresses to write. Each register contains 2-bytes, so the length of the Data field should be double this number.
            //Byte count is the number of bytes of data being written. The byte count should be twice the number of registers you are writing.
            //Registers value is the data those registers need to be filled with, should be a value between 0x0000-0xFFFF for each register being written.
            if (byteValue.Length % 2 != 0)
                throw new ArgumentNullException("Number of bytes must be even");

            // byteValue is already known to have even length here (an odd length was thrown as
            // ArgumentNullException); each register takes two bytes.
            ushort numOfRegsWrite = (UInt16)(byteValue.Length / 2);

            var len = BitConverter.GetBytes((UInt16)(7 + byteValue.Length));// 7 bytes from unit identifier to bytecount which should be  (1+ 1+ 2+ 2+ 1) + number of bytes for the register area
            var sAddr = BitConverter.GetBytes((UInt16)startAddress);
            var noOfPoints = BitConverter.GetBytes((UInt16)(numOfRegsWrite));

            var byteCount = BitConverter.GetBytes((UInt16)byteValue.Length);

            // bytes with high and low byte switched
            var req = new byte[13 + byteValue.Length];
            req[0] = 0x00;
            req[1] = 0x00;
            req[2] = 0x00; // constant

            req[3] = 0x00; // constant
            req[4] = len[1];
            req[5] = len[0]; // after this, its the modbus point.
            req[6] = (byte)slaveID;
            req[7] = 16;


            req[8] = sAddr[1];
            req[9] = sAddr[0];


            req[10] = noOfPoints[1];
            req[11] = noOfPoints[0];

            // The byte count field is a single byte, so only the low 8 bits of the length are
            // kept.
            req[12] = (byte)byteValue.Length;
            // create swichted high and low bytes:
            for (int i = 0; i < byteValue.Length; i += 2)
            {
                // Each input pair is swapped on the wire: {0x34, 0x12} is sent as 0x12 0x34.
                // Callers therefore pass each register low byte first, as BitConverter.GetBytes
                // gives on a little-endian host.
                req[13 + i] = byteValue[i + 1];
                req[13 + i + 1] = byteValue[i];
            }

            return req;
        }

        /// <summary>
        /// Returns true only when both arrays have the same length and the same bytes in the same
        /// order. A null argument makes SequenceEqual throw ArgumentNullException.
        /// </summary>
        public static bool ValidateResponse(byte[] receivedRc, byte[] generatedRc)
        {
            return receivedRc.SequenceEqual(generatedRc);
        }

    }

}
