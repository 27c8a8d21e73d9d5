using System;
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Node.RealTimeData
{
    /// <summary>
    /// The node's Modbus TCP client for real-time values (missing from the sources; written from
    /// ModbusProxy and RealTimeDataController, its callers). Frames go through FENROBEX.Modbus's
    /// ModbusTCP; a reply is the 9-byte header (MBAP, function code, byte count) and the register
    /// bytes, high byte first. A function code 3 register of the device holds 4 bytes, a function
    /// code 4 register 2 bytes (ModbusProxy's NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_3/4).
    /// </summary>
    class ModbusTCP
    {
        const int RESPONSE_HEADER_SIZE = 9;

        FENROBEX.Modbus.Connections.ModbusTCP _Connection = new FENROBEX.Modbus.Connections.ModbusTCP();

        public String IP
        {
            get { return _Connection.IP; }
        }

        public bool IsConnected
        {
            get { return _Connection.IsConnected; }
        }

        public void Connect(String IP, int Port, int SlaveID)
        {
            _Connection.IP = IP;
            _Connection.Port = Port;
            _Connection.SlaveId = SlaveID;
            _Connection.Connect();
        }

        public void Disconnect()
        {
            _Connection.Disconnect();
        }

        /// <summary>
        /// Reads NumberOfRegisters registers from StartAddress and cuts the reply into values of
        /// ValueType, in address order.
        /// </summary>
        public List<T> GetParameterValues<T>(int StartAddress, int NumberOfRegisters, ModbusFunctionCode FunctionCode, ValueType ValueType)
        {
            int functionCode = FunctionCode == ModbusFunctionCode.FunctionCode3 ? 3 : 4;
            int bytesInRegister = FunctionCode == ModbusFunctionCode.FunctionCode3 ? 4 : 2;
            byte[] request = _Connection.BuildRequest(StartAddress, NumberOfRegisters, functionCode);
            byte[] response = _Connection.SendRequest(request, _Connection.CalcResponseBufferSize(NumberOfRegisters * bytesInRegister));

            string HandledResponse = BitConverter.ToString(response).Replace("-", "");
            if (TestException(HandledResponse, FunctionCode))
                throw new Exception("The result is exception");

            int byteCount = response[RESPONSE_HEADER_SIZE - 1];
            int valueSize = ValueType == ValueType.String ? byteCount : SizeOf(ValueType);
            List<T> values = new List<T>();
            for (int i = 0; valueSize > 0 && (i + 1) * valueSize <= byteCount; ++i)
                values.Add((T)ConvertToDecimalValue(HandledResponse.Substring(2 * (RESPONSE_HEADER_SIZE + i * valueSize), 2 * valueSize), ValueType));
            return values;
        }

        /// <summary>
        /// True when the reply (as hex text) is a Modbus exception reply: the function code comes
        /// back with its high bit set (0x83 for 3, 0x84 for 4).
        /// </summary>
        public static bool TestException(string HandledResponse, ModbusFunctionCode FunctionCode)
        {
            string fc = HandledResponse.Substring(14, 2);
            return fc == (FunctionCode == ModbusFunctionCode.FunctionCode3 ? "83" : "84");
        }

        /// <summary>
        /// Converts one value written as hex text, high byte first, to ValueType.
        /// </summary>
        public static object ConvertToDecimalValue(string Hex, ValueType ValueType)
        {
            switch (ValueType)
            {
                case ValueType.ShortInt: return Convert.ToInt16(Hex, 16);
                case ValueType.Int: return Convert.ToInt32(Hex, 16);
                case ValueType.Bigint: return Convert.ToInt64(Hex, 16);
                case ValueType.Float: return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(Hex, 16)), 0);
                case ValueType.Double: return BitConverter.Int64BitsToDouble(Convert.ToInt64(Hex, 16));
                case ValueType.FileTime: return DateTime.FromFileTimeUtc(Convert.ToInt64(Hex, 16));
                case ValueType.String:
                    byte[] bytes = new byte[Hex.Length / 2];
                    for (int i = 0; i < bytes.Length; ++i)
                        bytes[i] = Convert.ToByte(Hex.Substring(2 * i, 2), 16);
                    return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
                default:
                    throw new ArgumentException("Unknown value type " + ValueType.ToString());
            }
        }

        static int SizeOf(ValueType ValueType)
        {
            switch (ValueType)
            {
                case ValueType.ShortInt: return 2;
                case ValueType.Int:
                case ValueType.Float: return 4;
                default: return 8;
            }
        }
    }
}
