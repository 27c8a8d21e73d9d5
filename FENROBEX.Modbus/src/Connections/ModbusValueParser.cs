using System;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Modbus.Connections
{
    /// <summary>
    /// What ModbusTCP and ModbusRTU share: how many bytes one value of a register type takes, and
    /// the slicing of a reply's value bytes into values (each slice put in machine order by
    /// ModbusGatewayUtils.ReorderBytes, then converted by ToBaseValue).
    /// </summary>
    internal static class ModbusValueParser
    {
        /// <summary>
        /// Bytes of one value: 2 for 16-bit and one-register types, 4 for 32-bit ones, 8 for
        /// 64-bit ones; list, text and raw types take the whole block as one value.
        /// </summary>
        internal static int GetNumOfBytesInValue(FENROBEXType type, int numOfBlockBytes)
        {
            switch (type)
            {
                case FENROBEXType.Bool:
                case FENROBEXType.BOOL:
                case FENROBEXType.UINT1:
                case FENROBEXType.INT1:
                case FENROBEXType.INT2:
                case FENROBEXType.UINT2:
                    return 2;
                case FENROBEXType.INT4:
                case FENROBEXType.UINT4:
                case FENROBEXType.REAL4:
                case FENROBEXType.UnsignedFloatGenericFormat_0_1:
                case FENROBEXType.ToDoWaveData:
                    return 4;
                case FENROBEXType.INT8:
                case FENROBEXType.UINT8:
                case FENROBEXType.REAL8:
                    return 8;
                default:
                    return numOfBlockBytes;
            }
        }

        /// <summary>
        /// Splits numOfBlockBytes value bytes read as registers into values: e.g. 4 registers of 2
        /// bytes of REAL4 give 2 values of 4 bytes, and a frame of headerSize + 8 + trailerSize.
        /// </summary>
        internal static void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, FENROBEXType parameterValueType, int headerSize, int trailerSize,
            out int numberOfBytesInOneParamAnswer, out int numberOfValuesInResponse, out int responseBufferSize)
        {
            int numOfBlockBytes = numberOfRegistersToRead * numOfBytesInOneRegister;
            numberOfBytesInOneParamAnswer = GetNumOfBytesInValue(parameterValueType, numOfBlockBytes);
            numberOfValuesInResponse = numberOfBytesInOneParamAnswer == 0 ? 0 : numOfBlockBytes / numberOfBytesInOneParamAnswer;
            responseBufferSize = headerSize + numOfBlockBytes + trailerSize;
        }

        internal static BaseValue[] ParseValues(byte[] responseBuffer, int dataOffset, int numOfValues, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada)
        {
            var baseValues = new BaseValue[numOfValues];
            for (int j = 0, offset = dataOffset; j < numOfValues; j++, offset += numberOfBytesInOneParamAnswer)
            {
                var container = FENROBEX.Data.Common.Utils.SubArray(responseBuffer, offset, numberOfBytesInOneParamAnswer);
                var ordered = ModbusGatewayUtils.ReorderBytes(container, isHighWordFirst, isHighByteFirst);
                baseValues[j] = ModbusGatewayUtils.ToBaseValue(ordered, parameterValueType, paramTypeInScada, factor, numberOfBytesInOneParamAnswer);
            }
            return baseValues;
        }

        internal static BaseValue[] ParseValues(byte[] responseBuffer, int dataOffset, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            var baseValues = new BaseValue[parameterValueType.Length];
            for (int j = 0, offset = dataOffset; j < parameterValueType.Length; j++)
            {
                var container = FENROBEX.Data.Common.Utils.SubArray(responseBuffer, offset, numberOfBytesInOneParamAnswer[j]);
                var ordered = ModbusGatewayUtils.ReorderBytes(container, isHighWordFirst, isHighByteFirst);
                baseValues[j] = ModbusGatewayUtils.ToBaseValue(ordered, parameterValueType[j], parameterTypeInScada[j], factor[j], numberOfBytesInOneParamAnswer[j]);
                offset += numberOfBytesInOneParamAnswer[j];
            }
            return baseValues;
        }
    }
}
