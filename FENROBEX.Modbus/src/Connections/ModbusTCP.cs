using System;
using System.Net.Sockets;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Modbus.Contracts;
using TelroLor;

namespace FENROBEX.Modbus.Connections
{
    /// <summary>
    /// Modbus TCP: each frame starts with the 7-byte MBAP header (transaction id, protocol 0,
    /// length, unit id = SlaveId); a read reply then holds the function code, the byte count and
    /// the register bytes, high byte first. Every socket operation goes through _socketLock so a
    /// request and its reply are not interleaved with another.
    /// </summary>
    public class ModbusTCP : IModbusConnection
    {
        public string IP { get; set; }
        public int Port { get; set; } = 502;
        public int SlaveId { get; set; }

        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private UInt16 _requestCounter;
        private readonly object _socketLock = new object();

        #region Consts
        private const int SOCKET_TIMEOUT = 2000; //2 seconds in ms

        // mbap header (7) + function code + byte count
        private const int RESPONSE_HEADER_SIZE = 9;

        private const int MBAP_HEADER_SIZE = 7;
        #endregion Consts

        public bool IsConnected => _tcpClient?.Connected ?? false;

        public ModbusConnectionTypeEnum ModbusConnectionType => ModbusConnectionTypeEnum.TCP;

        /// <summary>
        /// True when a TCP connection to ip:port opens within the socket timeout.
        /// </summary>
        public static bool CheckConnection(string ip, int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(ip, port).Wait(SOCKET_TIMEOUT) && client.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        public bool Connect()
        {
            lock (_socketLock)
            {
                if (!IsConnected)
                {
                    Disconnect();
                    _tcpClient = new TcpClient { ReceiveTimeout = SOCKET_TIMEOUT, SendTimeout = SOCKET_TIMEOUT };
                    _tcpClient.Connect(IP, Port);
                    _stream = _tcpClient.GetStream();
                }
                return IsConnected;
            }
        }

        public void Disconnect()
        {
            lock (_socketLock)
            {
                _stream?.Dispose();
                _tcpClient?.Close();
                _stream = null;
                _tcpClient = null;
            }
        }

        /// <summary>
        /// Probes with a one-register read (function 3, address 0); any exception, including a
        /// Modbus exception reply, yields false.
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
            return ModbusGatewayUtils.BuildTCPReadRequest(startAddress, numOfRegisters, functionCode, _requestCounter++, SlaveId);
        }

        public int CalcResponseBufferSize(int totalNumOfValueBytes)
        {
            return RESPONSE_HEADER_SIZE + totalNumOfValueBytes;
        }

        public void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, out int numberOfBytesInOneParamAnswer, out int numberOfRegistersToReadInResponse, out int resposeBuffferSize)
        {
            ModbusValueParser.CalcNumOfBytesToReadInResponse(numberOfRegistersToRead, numOfBytesInOneRegister, parameterValueType, RESPONSE_HEADER_SIZE, 0,
                out numberOfBytesInOneParamAnswer, out numberOfRegistersToReadInResponse, out resposeBuffferSize);
        }

        /// <summary>
        /// Reads one reply frame: the MBAP header, then as many bytes as its length field gives
        /// (an exception reply is shorter than bufferSize). Any failure closes the socket.
        /// </summary>
        public byte[] ReadResponse(int bufferSize, out PQZDateTime dateTime)
        {
            try
            {
                lock (_socketLock)
                {
                    if (!IsConnected)
                        Connect();

                    var header = ReadExactly(MBAP_HEADER_SIZE);
                    int length = (header[4] << 8) | header[5]; // unit id + pdu
                    var response = new byte[MBAP_HEADER_SIZE - 1 + length];
                    Array.Copy(header, response, MBAP_HEADER_SIZE);
                    var pdu = ReadExactly(length - 1);
                    Array.Copy(pdu, 0, response, MBAP_HEADER_SIZE, pdu.Length);

                    dateTime = PQZDateTime.NowTelroLor;
                    return response;
                }
            }
            catch (Exception ex)
            {
                this.Disconnect();
                throw new Exception("Unable to read response from " + IP + ":" + Port, ex);
            }
        }

        public void SendRequest(byte[] request)
        {
            try
            {
                lock (_socketLock)
                {
                    if (!IsConnected)
                        Connect();

                    _stream.Write(request, 0, request.Length);
                }
            }
            catch (Exception ex)
            {
                this.Disconnect();
                throw new Exception("Unable to send request to " + IP + ":" + Port, ex);
            }
        }

        /// <summary>
        /// Sends the request and reads its reply; a Modbus exception reply to a read throws with
        /// the exception's name.
        /// </summary>
        public byte[] SendRequest(byte[] request, int bufferSize)
        {
            lock (_socketLock)
            {
                SendRequest(request);
                var response = ReadResponse(bufferSize, out _);
                ModbusGatewayUtils.TestException(response, request[7]);
                return response;
            }
        }

        /// <summary>
        /// Writes the registers with function 16 and reads the device's echo of the write.
        /// </summary>
        public void WriteValue(int startAddress, byte[] byteValue)
        {
            byte[] request = ModbusGatewayUtils.BuildTCPWriteRequest(startAddress, byteValue, SlaveId);
            SendRequest(request, RESPONSE_HEADER_SIZE + 3);
        }

        public BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada)
        {
            ModbusGatewayUtils.TestException(responseBuffer, functionCode);

            return ModbusValueParser.ParseValues(responseBuffer, RESPONSE_HEADER_SIZE, numOfRegistersToRead, numberOfBytesInOneParamAnswer, parameterValueType, factor, isHighByteFirst, isHighWordFirst, paramTypeInScada);
        }

        public BaseValue[] ParseResponseMultipleParametersTypes(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada)
        {
            ModbusGatewayUtils.TestException(responseBuffer, functionCode);

            return ModbusValueParser.ParseValues(responseBuffer, RESPONSE_HEADER_SIZE, numberOfBytesInOneParamAnswer, parameterValueType, factor, isHighByteFirst, isHighWordFirst, parameterTypeInScada);
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                read += n;
            }
            return buffer;
        }
    }
}
