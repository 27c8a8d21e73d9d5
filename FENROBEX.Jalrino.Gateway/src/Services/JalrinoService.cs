using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using FENROBEX.Data.Common;
using FENROBEX.Jalrino.Gateway.Utilities;

namespace FENROBEX.Jalrino.Gateway.Services
{
    /// <summary>
    /// Service for connecting to Jalrino devices via TCP/IP and sending requests
    /// </summary>
    public class JalrinoService :IDisposable
    {
        /// <summary>
        /// Size of chunk of data the device reads in at a time when pushing data backup to client.
        /// The client program is expected to read and wait as the device sends back this chunk size worth of requested data. This prevents
        /// the client from timing out as 1min/10min data backs can be sizeable.
        /// </summary>
        private const int CHUNK_SIZE = 2000;

        /// <summary>
        /// Jalrino protocol header length
        /// </summary>
        private const int HEADER_LENGTH = 24;

        /// <summary>
        /// Maximum number of read attempts while receiving a response.
        /// </summary>
        private const int MAX_RETRY_COUNT = 60;

        /// <summary>
        /// Number of checks for an initial reply before reading the header.
        /// </summary>
        private const int MAX_WAIT_COUNT = 10;

        /// <summary>
        /// End point used by the Socket when connecting to device
        /// </summary>
        private readonly IPEndPoint _endpoint;
        /// <summary>
        /// Socket used to connect to the gateway via TCP
        /// </summary>
        private Socket _clientSocket;
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="ip"></param>
        public JalrinoService(string ip)
            : this(ip, 3001, 1)
        {

        }
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="jalrinoId"></param>
        public JalrinoService(string ip, UInt16 jalrinoId)
            : this(ip, 3001, jalrinoId)
        {

        }
        /// <summary>
        /// Creates and endpoint for TCP/IP socket given specified port.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="jalrinoId"></param>
        public JalrinoService(string ip, int port, ushort jalrinoId)
        {
            IP = ip;
            Port = port;
            JalrinoId = jalrinoId;
            // Parse throws on an invalid address, so a bad IP fails at construction rather than at
            // connect time.
            var devEndPoint = IPAddress.Parse(IP);
            _endpoint = new IPEndPoint(devEndPoint, Port);

            
        }

        /// <summary>
        /// IP address of the Jalrino device to connect to
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// Port to connect to the device. Default is 3001 for jalrino devices.
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// Jalrino ID of the device.
        /// </summary>
        public UInt16 JalrinoId { get; set; }
        /// <summary>
        /// Flag used to check if the service is connected.
        /// </summary>
        public bool Connected { get { return _clientSocket?.Connected??false; } }

        /// <summary>
        /// Attempts a pure TCP connection to check if device is available
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool AttemptConnection(string ip, int port=3000)
        {
            try
            {
                using (var tc = new TcpClient(ip, port))
                {
                    // The socket is closed as soon as this returns. The check only proves that a
                    // connection could be made.
                    return tc.Connected;
                }
            }
            catch (SocketException)
            {

            }
            return false;
        }

        /// <summary>
        /// Connects to the device
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            try
            {
                var devEndPoint = System.Net.IPAddress.Parse(IP);
                // A new socket is created on every connect because SendRequest disconnects after
                // each exchange.
                _clientSocket = new Socket(devEndPoint.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                //connect to remote device
                _clientSocket.Connect(_endpoint);

                return _clientSocket.Connected;
            }
            catch (Exception e)
            {
                // A connect failure is logged and reported through the Connected flag instead of
                // being thrown.
                EventLog.WriteEntry(nameof(JalrinoService), $"Failed to connect: {e}");
            }
            return Connected;

        }

        /// <summary>
        /// Disconnects from the device.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (Connected)
                    _clientSocket.Disconnect(false);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles sending a request and parsing out the response
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public byte[] SendRequest(byte[] request)
        {
            try
            {
                if (_clientSocket == null || !_clientSocket.Connected)
                {
                    // A connect failure here surfaces as an exception from Send, which the catch
                    // below logs.
                    Connect();
                }

                List<byte> data = new List<byte>();

                // Used to track how many bytes have been read.
                int readBytes = 0;

                // Send the request for bytes/records
                _clientSocket.Send(request);

                // Wait for reply. This stalls the application untill at least something is sent back.
                for (int i = 0; i <= MAX_WAIT_COUNT; i++)
                {
                    // The waits grow linearly: 0, 200, 400 ms and so on, up to about 11 seconds in
                    // total over 11 checks.
                    if (_clientSocket.Available > 0)
                        break;

                    // If nothing arrives in that time, Receive below blocks until the header
                    // arrives.
                    Thread.Sleep(200 * i);
                }

                // A single Receive may return fewer than 24 bytes, so reading repeats until the
                // whole header has arrived or the connection closes.
                byte[] header = new byte[HEADER_LENGTH];
                // Device returns first serialized bytes in this chunk.
                int headerRead = 0;
                while (headerRead < HEADER_LENGTH)
                {
                    int n = _clientSocket.Receive(header, headerRead, HEADER_LENGTH - headerRead, SocketFlags.None);
                    if (n == 0)
                        break;
                    headerRead += n;
                }

                data.AddRange(header);

                // Number of data bytes still expected after the header
                int remainingBytes = JalrinoProtocolHelpers.ParseDataLength(header);

                int retryTimes = MAX_RETRY_COUNT;
                do
                {
                    Thread.Sleep(5);
                    // While bytes are still expected, Receive blocks until the next chunk arrives.
                    // Otherwise, when nothing is available, this buffer is empty, Receive reads 0
                    // bytes, and the loop waits for the next retry.
                    byte[] responseBuffer = new byte[remainingBytes > 0 ? Math.Max(_clientSocket.Available, Math.Min(remainingBytes, CHUNK_SIZE)) : _clientSocket.Available];
                    readBytes = _clientSocket.Receive(responseBuffer);
                    if (readBytes > 0)
                        retryTimes = MAX_RETRY_COUNT;

                    // Append the newest data received.
                    data.AddRange(Utils.SubArray(responseBuffer, 0, readBytes));

                    remainingBytes -= readBytes;

                } while (retryTimes-- > 0 && (_clientSocket.Available > 0 || remainingBytes > 0));

                if (JalrinoProtocolHelpers.ValidateResponse(request, data.ToArray()))
                    return data.ToArray();
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(nameof(JalrinoService), $"Fail in {nameof(SendRequest)}: { e}");
            }
            finally
            {
                // The connection is always closed after one exchange, whether it succeeded or
                // failed.
                Disconnect();
            }
            // The result is null on a connect or IO failure, a header mismatch, or a bad checksum.
            return null;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Released the socket
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _clientSocket?.Dispose();
                }

                disposedValue = true;
            }
        }
        /// <summary>
        /// Called to release the underlying socket
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
