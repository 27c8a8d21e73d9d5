/*
 * Speaks Modbus ASCII over a serial port. Requests are built as ':' followed by hex-digit pairs,
 * an LRC and CRLF, and are written under a shared lock. Answers are read until LF arrives or until
 * an expected length computed by CalcResponseBufferSize is reached. CalcNumOfBytesToReadInResponse
 * turns a register count and value type into a per-value byte width and that expected length.
 * After the LRC check, DecodeAsciiFrame turns the hex digits back into bytes, and the parse
 * methods cut out the value bytes after the three-byte header and convert them one value at a
 * time. Send and read failures close the port and raise a generic exception naming the port.
 */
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
    public class ModbusASCII : IModbusConnection
    {
        public int SlaveId { get; set; }
        public string Port { get; set; }

        /// <summary>
        /// These serial settings are copied into the SerialPort when Initialize creates it, so
        /// changing them afterwards does not affect a port that already exists.
        /// </summary>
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
        /// Applied as SerialPort.ReadTimeout, so a Read that receives no byte in time throws
        /// TimeoutException; the send and read methods turn that into their generic exception after
        /// closing the port.
        /// </summary>
        private const short SERIAL_PORT_READ_TIMEOUT = 2000; //2 seconds in ms

        // header bytes
        private const int RESPONSE_HEADER_SIZE = 3;

        // crc bytes
        private const int RESPONSE_CRC_LEN = 2;
        #endregion Consts
        /// <summary>
        /// Serializes access to _serialPort so that one request's write and read are not
        /// interleaved with another thread's.
        /// </summary>
        private readonly object _serialLock = new object();

        public void Initialize()
        {
            // Without a port name no SerialPort is made and IsInitialized stays false.
            if (!String.IsNullOrEmpty(Port))
            {
                _serialPort = new SerialPort(Port, this.Baudrate, this.Parity, this.DataBits, this.StopBits);
                _serialPort.ReadTimeout = SERIAL_PORT_READ_TIMEOUT;
            }
        }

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

        /// <summary>
        /// Closes only an open port and keeps the SerialPort object, so a later Connect reopens it
        /// with the same settings.
        /// </summary>
        public void Disconnect()
        {
            if (IsConnected)
                _serialPort?.Close();
        }

        public bool ValidateConnection()
        {
            try
            {
                Connect();
                // Reads one register at address 0 with function 3; the expected answer is 1 + 2 ×
                // (3 + 2) + 2 + 2 = 15 characters. SendRequest throws on a timeout or a bad LRC,
                // so a false result comes from the catch below.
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
        /// Frame is ':' + slave id and function as two hex digits each, start address and count as
        /// four hex digits each + checksum + CRLF. Example: (0, 1, 3) with slave id 1 gives
        /// ":010300000001" before the checksum. Values above 65535 produce more than four digits.
        /// </summary>
        public byte[] BuildRequest(int startAddress, int numOfRegisters, int functionCode)
        {
            var buffer = Encoding.ASCII.GetBytes(":");

            buffer = buffer.
                Concat(Encoding.ASCII.GetBytes(SlaveId.ToString("X2"))).
                Concat(Encoding.ASCII.GetBytes(functionCode.ToString("X2"))).
                Concat(Encoding.ASCII.GetBytes(startAddress.ToString("X4"))).
                Concat(Encoding.ASCII.GetBytes(numOfRegisters.ToString("X4"))).ToArray();

            // With slave id 1, the pairs in ':010300000001' sum to 1 + 3 + 1 = 5, which gives LRC
            // 'FB' and the 17-byte frame ':010300000001FB\r\n'.
            return buffer.Concat(GenerateLrc(buffer)).Concat((Encoding.ASCII.GetBytes("\r\n"))).ToArray();
        }


        /// <summary>
        /// Start character, header and value bytes as two hex digits each, checksum and CRLF;
        /// e.g. 4 value bytes gives 1 + 2 × (3 + 4) + 2 + 2 = 19.
        /// </summary>
        public int CalcResponseBufferSize(int totalNumOfValueBytes)
        {
            return (1 + 2 * (RESPONSE_HEADER_SIZE + totalNumOfValueBytes) + RESPONSE_CRC_LEN + 2);
        }


        /// <summary>
        /// Derives bytes per parameter and how many values the response holds; for function 4 most
        /// types halve the register count, e.g. 4 registers of shortfloat gives 2 values of 4 bytes
        /// and a buffer of 1 + 2 × (3 + 8) + 2 + 2 = 27.
        /// </summary>
        public void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, out int numberOfBytesInOneParamAnswer, out int numberOfRegistersToReadInResponse, out int resposeBuffferSize)
        {
            // Starts as the requested register count and is divided only in the cases below; for
            // example longlong with function 3 and 8 registers gives 4.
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
                    // For int32 the width is scaled by the register count itself, so 2 registers
                    // give 8 bytes per answer; the response count is then halved for function 4.
                    numberOfBytesInOneParamAnswer = numberOfBytesInOneParamAnswer * numberOfRegistersToRead;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.doubledouble:
                case FENROBEXType.longlong:
                    numberOfBytesInOneParamAnswer = 8;
                    // For the 8-byte types, function 3 halves the register count and function 4
                    // quarters it; integer division drops any remainder, so 6 registers with
                    // function 4 give 1.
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
                    // For aschar the width comes from the caller's numOfBytesInOneRegister instead
                    // of a fixed size.
                    numberOfBytesInOneParamAnswer = numOfBytesInOneRegister;
                    if (functionCode == 4)
                        numberOfRegistersToReadInResponse = numberOfRegistersToReadInResponse / 2;
                    break;
                case FENROBEXType.byte4:
                case FENROBEXType.bool_value:
                case FENROBEXType.datetime:
                default:
                    // byte4, bool_value, datetime and any unlisted type throw, so no buffer size
                    // is produced for them.
                    throw new NotSupportedException("Not supported Value Type " + parameterValueType);
            }


            resposeBuffferSize = CalcResponseBufferSize((numberOfBytesInOneParamAnswer) * numberOfRegistersToReadInResponse);
        }

        /// <summary>
        /// Reads until the frame's closing LF or bufferSize bytes; the buffer is cut to what was read.
        /// Any failure closes the port and rethrows with the original exception dropped.
        /// </summary>
        public byte[] ReadResponse(int bufferSize, out PQZDateTime dateTime)
        {
            // Stays MinValue if the read throws; on success it is the time just after the frame
            // was read.
            dateTime = PQZDateTime.MinValue;

            try
            {
                if (!IsConnected)
                    this.Connect();

                var responseBuffer = new byte[bufferSize];
                lock (_serialLock)
                {
                    // Read can return fewer bytes than asked for, so the loop keeps filling from
                    // 'read' until LF arrives or the buffer is full; each Read waits up to the
                    // port's read timeout.
                    int read = 0;
                    do
                        read += _serialPort.Read(responseBuffer, read, bufferSize - read);
                    while (read < bufferSize && responseBuffer[read - 1] != (byte)'\n');
                    // Shrinks the array to the bytes actually received, so a short frame ending in
                    // LF carries no trailing zeros into the LRC check.
                    Array.Resize(ref responseBuffer, read);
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
                // Expects the whole ASCII frame; the data length is then taken from the byte
                // count of the decoded frame.
                byte[] response = ReadResponse(CalcResponseBufferSize(NumberOfBytesInAnswer * NumOfRegisters), out dt);
               
                // A frame whose LRC does not match skips decoding and reaches the final return
                // null after finally has closed the port.
                if (ValidateLrc(response))
                {
                    ModbusGatewayUtils.TestException(response);

                    // get data valuebytes

                    var frame = DecodeAsciiFrame(response);
                    // frame[2] is the byte count from the decoded header; for example 01 03 02 00
                    // 0A yields the two bytes 00 0A.
                    return FENROBEX.Data.Common.Utils.SubArray<byte>(frame, 3, frame[2]);

                }
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success, on an LRC mismatch and on an exception alike, so each call
                // leaves the port closed.
                Disconnect();
            }
            return null;
        }

        /// <summary>
        /// Writes without waiting for or checking an answer; the lock covers only the write.
        /// </summary>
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

        public byte[] SendRequest(byte[] request, int bufferSize)
        {
            try
            {
                lock (_serialLock)
                {
                    if (!IsConnected)
                        Connect();

                    byte[] responseBuffer = new byte[bufferSize];
                    // Clearing both buffers before writing keeps bytes left over from an earlier
                    // exchange from being read as this answer.
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    _serialPort.Write(request, 0, request.Length);
                    // Fixed pause giving the device time to answer before the read; a slower
                    // device is waited for until the frame ends or the read times out.
                    Thread.Sleep(200);
                    int read = 0;
                    do
                        read += _serialPort.Read(responseBuffer, read, bufferSize - read);
                    while (read < bufferSize && responseBuffer[read - 1] != (byte)'\n');
                    Array.Resize(ref responseBuffer, read);

                    // The LRC is checked on the raw ASCII frame, and a mismatch passes through the
                    // catch, so callers get the same generic exception as for a timeout.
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
            // The register count is the byte count halved, so 4 bytes give 2 registers; the frame
            // is first built as a read request and then extended.
            var request = BuildRequest(startAddress, byteValue.Length/2, 16);
            // Drops the two LRC digits and the CRLF, then appends the byte count as two hex digits
            // and each value byte as two digits with neighbouring bytes swapped (index i ^ 1). For
            // example, {0x12, 0x34} becomes '3412', and a last byte without a partner stays in
            // place.
            request = request.Take(request.Length - RESPONSE_CRC_LEN - 2).
                Concat(Encoding.ASCII.GetBytes(byteValue.Length.ToString("X2"))).
                Concat(byteValue.Select((b, i) => (i ^ 1) < byteValue.Length ? byteValue[i ^ 1] : b).SelectMany(b => Encoding.ASCII.GetBytes(b.ToString("X2")))).ToArray();
            // A fresh LRC is computed over the whole extended frame.
            byte[] buffer = request.Concat(GenerateLrc(request)).Concat(Encoding.ASCII.GetBytes("\r\n")).ToArray();
            // The device echoes slave id, function, address and count.
            SendRequest(buffer, CalcResponseBufferSize(3));
        }

        public BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada)
        {
            // One entry per value; each value takes numberOfBytesInOneParamAnswer bytes from the
            // value buffer in order, so count times width must fit within the byte count in the
            // frame.
            var baseValues = new BaseValue[numOfRegistersToRead];

            ModbusGatewayUtils.TestException(responseBuffer);

            // Values start after the 3-byte header of the decoded frame; the length is its byte
            // count.
            var frame = DecodeAsciiFrame(responseBuffer);
            var valueBuffer = FENROBEX.Data.Common.Utils.SubArray(frame, 3, frame[2]);

            var offset = 0;
            for (var j = 0; j < numOfRegistersToRead; j++)
            {
                var container = FENROBEX.Data.Common.Utils.SubArray(valueBuffer, offset, numberOfBytesInOneParamAnswer);
                // Reordering is done per value before conversion, so the word and byte order flags
                // act only inside each value's own slice.
                var temp = ModbusGatewayUtils.ReorderBytes(container, isHighWordFirst, isHighByteFirst);
                baseValues[j] = ModbusGatewayUtils.ToBaseValue(temp, parameterValueType,paramTypeInScada ,factor, numberOfBytesInOneParamAnswer);

                offset += numberOfBytesInOneParamAnswer;
            }

            return baseValues;
        }

        public BaseValue[] ParseResponseMultipleParametersTypes(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            // Works like ParseResponse, but width, type, factor and SCADA type come from index j
            // of the arrays, which must each have at least parameterValueType.Length entries.
            var baseValues = new BaseValue[parameterValueType.Length];

            ModbusGatewayUtils.TestException(responseBuffer);

            var frame = DecodeAsciiFrame(responseBuffer);
            var valueBuffer = FENROBEX.Data.Common.Utils.SubArray(frame, 3, frame[2]);

            // offset advances by each entry's own width, so entry j starts after the sum of the
            // widths of entries 0 to j − 1.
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
            // The two bytes before the trailing CRLF are treated as the checksum and the rest is
            // summed; a buffer shorter than four bytes fails.
            var subBuffer = buffer.Take(buffer.Length - RESPONSE_CRC_LEN - 2).ToArray();
            byte[] calcLrc = GenerateLrc(subBuffer);
            byte[] origLrc = FENROBEX.Data.Common.Utils.SubArray(buffer, buffer.Length - RESPONSE_CRC_LEN - 2, RESPONSE_CRC_LEN);

            // validate crc
            return ModbusGatewayUtils.ValidateResponse(origLrc, calcLrc);
        }

		/// <summary>
		/// Sum of the bytes given by the hex digit pairs after ':', wrapping modulo 256, then its
		/// two's complement; e.g. bytes summing to 10 give 246, encoded as the two hex digits "F6".
		/// </summary>
		private static byte[] GenerateLrc(byte[] request)
		{
            byte sum = (byte)0x00;

            // Starts at index 1 to skip ':'; a trailing single digit is not summed.
            for (int i = 1; i + 1 < request.Length; i += 2)
            {
                sum+= Convert.ToByte(Encoding.ASCII.GetString(request, i, 2), 16);
            }

            // Negation in byte arithmetic gives the two's complement, so a sum of 5 becomes 251,
            // written 'FB'.
            sum = (byte)(-sum);

            return Encoding.ASCII.GetBytes(sum.ToString("X2"));
		}

        private static byte[] DecodeAsciiFrame(byte[] frame)
        {
            var end = Array.IndexOf(frame, (byte)'\r');
            // Decodes from just after ':' up to the CR, or to the end if there is none, and the
            // LRC pair becomes the last byte. For example, ':010302000AF0\r\n' has its CR at index
            // 13, giving (13 − 1) / 2 = 6 bytes: 01 03 02 00 0A F0.
            var result = new byte[((end < 0 ? frame.Length : end) - 1) / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(Encoding.ASCII.GetString(frame, 1 + 2 * i, 2), 16);
            return result;
        }
    }

}
