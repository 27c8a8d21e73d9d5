using System;
using System.IO.Ports;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Modbus.Contracts;
using TelroLor;
using System.Timers;
using System.Threading;
using System.Text;
using System.Linq;

namespace FENROBEX.Modbus.Connections
{
    /// <summary>
    /// ASCII-framed register protocol over a serial port; every port operation goes through
    /// _serialLock so one request and its reply are not interleaved with another.
    /// </summary>
    public class ModbusASCII : IModbusConnection
    {
        public int SlaveId { get; set; }
        public string Port { get; set; }

        public int Baudrate { get; set; } = 19200;
        public byte DataBits { get; set; } = 8;
        public Parity Parity { get; set; } = Parity.Even;
        public StopBits StopBits { get; set; } = StopBits.One;

        private SerialPort _serialPort;

        public bool IsConnected => _serialPort?.IsOpen ?? false;

        public bool IsInitialized => _serialPort != null;

        public ModbusConnectionTypeEnum ModbusConnectionType => ModbusConnectionTypeEnum.ASCII;

        #region Consts
        /// <summary>
        /// A SerialPort read that gets no data within this time throws TimeoutException.
        /// </summary>
        private const short SERIAL_PORT_READ_TIMEOUT = 2000; //2 seconds in ms

        // header bytes
        private const int RESPONSE_HEADER_SIZE = 3;

        // crc bytes
        private const int RESPONSE_CRC_LEN = 2;
        #endregion Consts
        private readonly object _serialLock = new object();

        public void Initialize()
        {
            if (!String.IsNullOrEmpty(Port))
            {
                _serialPort = new SerialPort(Port, this.Baudrate, this.Parity, this.DataBits, this.StopBits);
                _serialPort.ReadTimeout = SERIAL_PORT_READ_TIMEOUT;
            }
        }

        /// <summary>
        /// When the port is created here it is only constructed, not opened, so the first call
        /// after creation returns false; a later call opens it.
        /// </summary>
        public bool Connect()
        {
            if (_serialPort == null && !String.IsNullOrEmpty(Port))
            {
                this.Initialize();
            }
            else if (!IsConnected)
                _serialPort?.Open();

            return IsConnected;
        }

        public void Disconnect()
        {
            if (IsConnected)
                _serialPort?.Close();
        }

        /// <summary>
        /// Probes with a one-register read (function 3, address 0, 2 value bytes); any exception,
        /// including a bad checksum, yields false.
        /// </summary>
        public bool ValidateConnection()
        {
            try
            {
                Connect();
                var result = SendRequest(BuildRequest(0, 1, 3), CalcResponseBufferSize(2)) != null;

                Disconnect();

                return result;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Frame is ':' + address, function and count as two hex digits each + checksum + CRLF.
        /// Example: (0, 1, 3) gives ":000301" before the checksum. Values above 255 produce more
        /// than two digits.
        /// </summary>
        public byte[] BuildRequest(int startAddress, int numOfRegisters, int functionCode)
        {
            var buffer = Encoding.ASCII.GetBytes(":");

            buffer = buffer.
                Concat(Encoding.ASCII.GetBytes(startAddress.ToString("X2"))).
                Concat(Encoding.ASCII.GetBytes(functionCode.ToString("X2"))).
                Concat(Encoding.ASCII.GetBytes(numOfRegisters.ToString("X2"))).ToArray();

            return buffer.Concat(GenerateLrc(buffer)).Concat((Encoding.ASCII.GetBytes("\r\n"))).ToArray();
        }


        /// <summary>
        /// Header plus value bytes plus checksum; e.g. 4 value bytes gives 3 + 4 + 2 = 9.
        /// </summary>
        public int CalcResponseBufferSize(int totalNumOfValueBytes)
        {
            return (RESPONSE_HEADER_SIZE + totalNumOfValueBytes + RESPONSE_CRC_LEN);
        }


        /// <summary>
        /// Derives bytes per parameter and how many values the response holds; for function 4 most
        /// types halve the register count, e.g. 4 registers of shortfloat gives 2 values of 4 bytes
        /// and a buffer of 3 + 8 + 2 = 13.
        /// </summary>
        public void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, out int numberOfBytesInOneParamAnswer, out int numberOfRegistersToReadInResponse, out int resposeBuffferSize)
        {
            numberOfRegistersToReadInResponse = numberOfRegistersToRead;
            numberOfBytesInOneParamAnswer = 0;
            switch (parameterValueType)
            {
                case FENROBEXType.shortflag:
                    numberOfBytesInOneParamAnswer = 2;
                    break;
                case FENROBEXType.longflag:
                    numberOfBytesInOneParamAnswer = 2;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.longint:
                case FENROBEXType.shortfloat:
                    numberOfBytesInOneParamAnswer = 4;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.doubleint:
                    numberOfBytesInOneParamAnswer = 4;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.int32:
                    numberOfBytesInOneParamAnswer = 4;
                    // For int32 and bitfield the byte count scales with the requested register
                    // count, so the buffer grows with the square of it; e.g. bitfield with 3
                    // registers gives 6 bytes per value.
                    numberOfBytesInOneParamAnswer = numberOfBytesInOneParamAnswer * numberOfRegistersToRead;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.doubledouble:
                case FENROBEXType.longlong:
                    numberOfBytesInOneParamAnswer = 8;
                    // 8-byte types divide by 2 for function 3 and by 4 for function 4; other
                    // function codes leave the count unchanged.
                    if (functionCode == 3)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    else if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 4;
                    break;
                case FENROBEXType.bitfield:
                    numberOfBytesInOneParamAnswer = 2;
                    numberOfBytesInOneParamAnswer = numberOfBytesInOneParamAnswer * numberOfRegistersToRead;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.aschar:
                    numberOfBytesInOneParamAnswer = numOfBytesInOneRegister;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.byte4:
                case FENROBEXType.bool_value:
                case FENROBEXType.datetime:
                // These types, and any unlisted one, are rejected, so callers must only pass types
                // handled above.
                default:
                    throw new NotSupportedException("Not supported Value Type " + parameterValueType);
            }


            resposeBuffferSize = RESPONSE_HEADER_SIZE +
                        (numberOfBytesInOneParamAnswer) * numberOfRegistersToReadInResponse +
                        RESPONSE_CRC_LEN;
        }

        /// <summary>
        /// Read may return fewer bytes than requested; the remainder of the buffer then stays zero.
        /// Any failure closes the port and rethrows with the original exception dropped.
        /// </summary>
        public byte[] ReadResponse(int bufferSize, out PQZDateTime dateTime)
        {
            dateTime = PQZDateTime.MinValue;

            try
            {
                if (!IsConnected)
                    this.Connect();

                var responseBuffer = new byte[bufferSize];
                lock (_serialLock)
                {
                    // The timestamp is taken after the read completes, so it marks arrival of the
                    // reply, not the request.
                    _serialPort.Read(responseBuffer, 0, bufferSize);
                }

                dateTime = PQZDateTime.NowTelroLor;
                return responseBuffer;
            }
            catch
            {
                this.Disconnect();
                throw new Exception("Unable to read response over port " + Port);
            }
        }

        public byte[] ReadResponseBytes(int NumOfRegisters, int NumberOfBytesInOneRegister, int NumberOfBytesInAnswer, int FunctionCode)
        {
            try
            {
                if (!IsConnected)
                    Connect();

                // read response size
                PQZDateTime dt;
                // Expects a 5-byte prefix before the values; the data length is then read from
                // offsets 5 and 6 of the response.
                byte[] response = ReadResponse((5 + NumberOfBytesInAnswer * NumOfRegisters), out dt);
               
                if (ValidateLrc(response))
                {
                    ModbusGatewayUtils.TestException(response);

                    // get data valuebytes

                    return FENROBEX.Data.Common.Utils.SubArray<byte>(response, 5, BitConverter.ToUInt16(response, 5));

                }
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and failure, so the port is always closed after this call.
                Disconnect();
            }
            return null;
        }

        public void SendRequest(byte[] request)
        {
            try
            {
                lock (_serialLock)
                {
                    if (!IsConnected)
                        Connect();

                    _serialPort.Write(request, 0, request.Length);
                }
            }
            catch
            {
                this.Disconnect();
                throw new Exception("Unable to send request over port " + Port);
            }
        }

        /// <summary>
        /// Both buffers are cleared before writing so leftover bytes from an earlier exchange are
        /// not taken as this reply.
        /// </summary>
        public byte[] SendRequest(byte[] request, int bufferSize)
        {
            try
            {
                lock (_serialLock)
                {
                    if (!IsConnected)
                        Connect();

                    byte[] responseBuffer = new byte[bufferSize];
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    _serialPort.Write(request, 0, request.Length);
                    // Fixed pause giving the device time to answer before the read; a slower
                    // device can still produce a short read.
                    Thread.Sleep(200);
                    _serialPort.Read(responseBuffer, 0, bufferSize);

                    // A checksum mismatch is thrown here but caught below, so callers only see the
                    // generic send failure and the port is closed.
                    if (!ValidateLrc(responseBuffer))
                        throw new Exception("Wrong CRC received.");

                    return responseBuffer;
                }
            }
            catch
            {
                this.Disconnect();
                throw new Exception("Unable to send request over port " + Port);
            }
        }

        public void WriteValue(int startAddress, byte[] byteValue)
        {
            // Register count is half the byte length, e.g. 4 bytes gives 2 registers; an odd
            // length drops the last byte from the count.
            byte[] buffer = BuildRequest(startAddress, byteValue.Length/2, 16);
            SendRequest(buffer);
        }

        public BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada)
        {
            var baseValues = new BaseValue[numOfRegistersToRead];

            ModbusGatewayUtils.TestException(responseBuffer);

            // Values start after the 3-byte header; the length is taken as a little-endian UInt16
            // from offsets 5 and 6.
            var valueBuffer = FENROBEX.Data.Common.Utils.SubArray(responseBuffer, 3, BitConverter.ToUInt16(responseBuffer, 5));

            var offset = 0;
            // Each value takes the same fixed width, so the buffer must hold numOfRegistersToRead
            // × numberOfBytesInOneParamAnswer bytes.
            for (var j = 0; j < numOfRegistersToRead; j++)
            {
                var container = FENROBEX.Data.Common.Utils.SubArray(valueBuffer, offset, numberOfBytesInOneParamAnswer);
                baseValues[j] = ModbusGatewayUtils.ToBaseValue(container, parameterValueType,paramTypeInScada ,factor, numberOfBytesInOneParamAnswer);

                offset += numberOfBytesInOneParamAnswer;
            }

            return baseValues;
        }

        /// <summary>
        /// Arrays are parallel and indexed in the same sorted order InitFinalCollections builds;
        /// each slice is reordered for word and byte order before conversion.
        /// </summary>
        public BaseValue[] ParseResponseMultipleParametersTypes(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            var baseValues = new BaseValue[parameterValueType.Length];

            ModbusGatewayUtils.TestException(responseBuffer);

            var valueBuffer = FENROBEX.Data.Common.Utils.SubArray(responseBuffer, 3, BitConverter.ToUInt16(responseBuffer, 5));

            for (int j = 0, offset = 0; j < parameterValueType.Length; j++)
            {
                var container = FENROBEX.Data.Common.Utils.SubArray(valueBuffer, offset, numberOfBytesInOneParamAnswer[j]);
                var temp = ModbusGatewayUtils.ReorderBytes(container, isHighWordFirst, isHighByteFirst);
                baseValues[j] = ModbusGatewayUtils.ToBaseValue(temp, parameterValueType[j], parameterTypeInScada[j], factor[j], numberOfBytesInOneParamAnswer[j]);

                offset += numberOfBytesInOneParamAnswer[j];
            }

            return baseValues;
        }
        private static bool ValidateLrc(byte[] buffer)
		{
            // The last two bytes are treated as the checksum and the rest is summed; a buffer
            // shorter than two bytes fails.
            var subBuffer = buffer.Take(buffer.Length - RESPONSE_CRC_LEN).ToArray();
            byte[] calcLrc = GenerateLrc(subBuffer);
            byte[] origLrc = FENROBEX.Data.Common.Utils.SubArray(buffer, buffer.Length - 2, 2);

            // validate crc
            return ModbusGatewayUtils.ValidateResponse(origLrc, calcLrc);
        }

		/// <summary>
		/// Sum of all bytes wrapping modulo 256, then 255 minus it; e.g. bytes summing to 10 give
		/// 245, encoded as decimal text "245", so the checksum length varies from one to three
		/// characters.
		/// </summary>
		private static byte[] GenerateLrc(byte[] request)
		{
            byte sum = (byte)0x00;

            for (int i = request.Length - 1; i >= 0; i--)
            {
                sum+= request[i];
            }

            sum = (byte)(255 - sum);

            return Encoding.ASCII.GetBytes(sum.ToString());
		}
    }

}
