using System;
using System.IO.Ports;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Modbus.Contracts;
using TelroLor;

namespace FENROBEX.Modbus.Connections
{
    /// <summary>
    /// Modbus RTU over a serial port: binary frames of slave id, function code and data, closed by
    /// a CRC-16 (polynomial 0xA001, low byte first). A read reply holds slave id, function code,
    /// byte count, the register bytes (high byte first) and the CRC. Every port operation goes
    /// through _serialLock so one request and its reply are not interleaved with another.
    /// </summary>
    public class ModbusRTU : IModbusConnection
    {
        public int SlaveId { get; set; }
        public string Port { get; set; }

        public int Baudrate { get; set; } = 19200;
        public byte DataBits { get; set; } = 8;
        public Parity Parity { get; set; } = Parity.Even;
        public StopBits StopBits { get; set; } = StopBits.One;

        private SerialPort _serialPort;

        public bool IsConnected => _serialPort?.IsOpen ?? false;

        public ModbusConnectionTypeEnum ModbusConnectionType => ModbusConnectionTypeEnum.RTU;

        #region Consts
        private const short SERIAL_PORT_READ_TIMEOUT = 2000; //2 seconds in ms

        // slave id, function code, byte count
        private const int RESPONSE_HEADER_SIZE = 3;

        private const int RESPONSE_CRC_LEN = 2;
        #endregion Consts
        private readonly object _serialLock = new object();

        public bool Connect()
        {
            lock (_serialLock)
            {
                if (_serialPort == null && !String.IsNullOrEmpty(Port))
                {
                    _serialPort = new SerialPort(Port, this.Baudrate, this.Parity, this.DataBits, this.StopBits);
                    _serialPort.ReadTimeout = SERIAL_PORT_READ_TIMEOUT;
                }
                if (_serialPort != null && !IsConnected)
                    _serialPort.Open();

                return IsConnected;
            }
        }

        public void Disconnect()
        {
            lock (_serialLock)
            {
                if (IsConnected)
                    _serialPort.Close();
            }
        }

        /// <summary>
        /// Probes with a one-register read (function 3, address 0); any exception, including a bad
        /// CRC, yields false.
        /// </summary>
        public bool ValidateConnection()
        {
            try
            {
                Connect();
                return SendRequest(BuildRequest(0, 1, 3), CalcResponseBufferSize(2)) != null;
            }
            catch
            {
                return false;
            }
            finally
            {
                Disconnect();
            }
        }

        public byte[] BuildRequest(int startAddress, int numOfRegisters, int functionCode)
        {
            var frame = new byte[]
            {
                (byte)SlaveId,
                (byte)functionCode,
                (byte)(startAddress >> 8), (byte)startAddress,
                (byte)(numOfRegisters >> 8), (byte)numOfRegisters
            };
            return frame.Concat(GenerateCrc(frame)).ToArray();
        }

        public int CalcResponseBufferSize(int totalNumOfValueBytes)
        {
            return RESPONSE_HEADER_SIZE + totalNumOfValueBytes + RESPONSE_CRC_LEN;
        }

        public void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, out int numberOfBytesInOneParamAnswer, out int numberOfRegistersToReadInResponse, out int resposeBuffferSize)
        {
            ModbusValueParser.CalcNumOfBytesToReadInResponse(numberOfRegistersToRead, numOfBytesInOneRegister, parameterValueType, RESPONSE_HEADER_SIZE, RESPONSE_CRC_LEN,
                out numberOfBytesInOneParamAnswer, out numberOfRegistersToReadInResponse, out resposeBuffferSize);
        }

        /// <summary>
        /// Reads bufferSize bytes, or the 5 bytes of an exception reply. Any failure closes the
        /// port.
        /// </summary>
        public byte[] ReadResponse(int bufferSize, out PQZDateTime dateTime)
        {
            try
            {
                lock (_serialLock)
                {
                    if (!IsConnected)
                        Connect();

                    var responseBuffer = new byte[bufferSize];
                    int read = 0;
                    while (read < bufferSize)
                    {
                        read += _serialPort.Read(responseBuffer, read, bufferSize - read);
                        // an exception reply is slave id, function code | 0x80, code and CRC
                        if (read >= 5 && (responseBuffer[1] & 0x80) == 0x80)
                        {
                            responseBuffer = FENROBEX.Data.Common.Utils.SubArray(responseBuffer, 0, 5);
                            break;
                        }
                    }

                    dateTime = PQZDateTime.NowTelroLor;
                    return responseBuffer;
                }
            }
            catch (Exception ex)
            {
                this.Disconnect();
                throw new Exception("Unable to read response over port " + Port, ex);
            }
        }

        public void SendRequest(byte[] request)
        {
            try
            {
                lock (_serialLock)
                {
                    if (!IsConnected)
                        Connect();

                    _serialPort.DiscardInBuffer();
                    _serialPort.Write(request, 0, request.Length);
                }
            }
            catch (Exception ex)
            {
                this.Disconnect();
                throw new Exception("Unable to send request over port " + Port, ex);
            }
        }

        /// <summary>
        /// Sends the request and reads its reply; a CRC mismatch or a Modbus exception reply
        /// throws.
        /// </summary>
        public byte[] SendRequest(byte[] request, int bufferSize)
        {
            lock (_serialLock)
            {
                SendRequest(request);
                var response = ReadResponse(bufferSize, out _);
                if (!ValidateCrc(response))
                    throw new Exception("Wrong CRC received.");
                ModbusGatewayUtils.TestException(response);
                return response;
            }
        }

        /// <summary>
        /// Writes the registers with function 16; byteValue holds each register low byte first,
        /// as for ModbusTCP. The device echoes address and count (8 bytes).
        /// </summary>
        public void WriteValue(int startAddress, byte[] byteValue)
        {
            int numOfRegisters = byteValue.Length / 2;
            var frame = new byte[7 + byteValue.Length];
            frame[0] = (byte)SlaveId;
            frame[1] = 16;
            frame[2] = (byte)(startAddress >> 8);
            frame[3] = (byte)startAddress;
            frame[4] = (byte)(numOfRegisters >> 8);
            frame[5] = (byte)numOfRegisters;
            frame[6] = (byte)byteValue.Length;
            for (int i = 0; i + 1 < byteValue.Length; i += 2)
            {
                frame[7 + i] = byteValue[i + 1];
                frame[7 + i + 1] = byteValue[i];
            }
            SendRequest(frame.Concat(GenerateCrc(frame)).ToArray(), 8);
        }

        public BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada)
        {
            ModbusGatewayUtils.TestException(responseBuffer);

            return ModbusValueParser.ParseValues(responseBuffer, RESPONSE_HEADER_SIZE, numOfRegistersToRead, numberOfBytesInOneParamAnswer, parameterValueType, factor, isHighByteFirst, isHighWordFirst, paramTypeInScada);
        }

        public BaseValue[] ParseResponseMultipleParametersTypes(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            ModbusGatewayUtils.TestException(responseBuffer);

            return ModbusValueParser.ParseValues(responseBuffer, RESPONSE_HEADER_SIZE, numberOfBytesInOneParamAnswer, parameterValueType, factor, isHighByteFirst, isHighWordFirst, parameterTypeInScada);
        }

        private static bool ValidateCrc(byte[] buffer)
        {
            if (buffer.Length < RESPONSE_CRC_LEN)
                return false;
            var calcCrc = GenerateCrc(buffer.Take(buffer.Length - RESPONSE_CRC_LEN).ToArray());
            var origCrc = FENROBEX.Data.Common.Utils.SubArray(buffer, buffer.Length - RESPONSE_CRC_LEN, RESPONSE_CRC_LEN);
            return ModbusGatewayUtils.ValidateResponse(origCrc, calcCrc);
        }

        /// <summary>
        /// CRC-16/MODBUS (start 0xFFFF, reflected polynomial 0xA001), low byte first.
        /// </summary>
        private static byte[] GenerateCrc(byte[] frame)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in frame)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}
