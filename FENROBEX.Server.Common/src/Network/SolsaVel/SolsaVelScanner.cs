/*
 * Discovers devices on the local network over UDP. ScanNetwork builds a fixed request with
 * SetRequest, broadcasts it to the send port and collects replies on the listen port until a
 * receive times out or the time limit passes. ParseResponse checks each reply and splits it into
 * SolsaVelInfo records. If the broadcast fails with HostUnreachable, GetLocalHost sends the
 * request to the loopback address and reads one reply. Other socket failures are wrapped in
 * ScanNetworkException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Text;


namespace FENROBEX.Server.Common.Network.SolsaVel
{
    public class SolsaVelScanner
    {
        public const int DEFAULT_LISTEN_PORT = 885;
        public const int DEFAULT_SEND_PORT = 886;

        /// <summary>
        /// Eight ASCII characters written at bytes 4 to 11 of each request and expected there in
        /// each reply; with the first four bytes it sets the 12-byte header size.
        /// </summary>
        internal static string SIGNATURE = "ElPQBPro";
        public const byte CODE = 2;

        /// <summary>
        /// Creates network component scanner with default listen and send ports.
        /// </summary>
        public SolsaVelScanner() : this(DEFAULT_LISTEN_PORT, DEFAULT_SEND_PORT)
        {
        }

        private int _SendPort;
        private int _ListenPort;

        /// <summary>
        /// Time limit used by the ScanNetwork overload that takes only a code.
        /// </summary>
        public readonly TimeSpan DEFAULT_RESPONSE_TIMEOUT = TimeSpan.FromSeconds(3);

        public int Timeout = 60000; // in milliseconds

        /// <summary>
        /// Creates network component scanner listening on the specified port and data sent to the specified port.
        /// </summary>
        public SolsaVelScanner(int listenPort, int sendPort)
        {
            _ListenPort = listenPort;
            _SendPort = sendPort;

            System.Diagnostics.Trace.TraceInformation("Component scanner created with listen port {0}, send port {1}, timeout {2}", listenPort, sendPort, Timeout);
        }

        public SolsaVelScanner(int listenPort, int sendPort, int timeout)
        {
            _ListenPort = listenPort;
            _SendPort = sendPort;
            this.Timeout = timeout;

            System.Diagnostics.Trace.TraceInformation("Component scanner created with listen port {0}, send port {1}, timeout {2}", listenPort, sendPort, Timeout);
        }

        public List<SolsaVelInfo> ScanNetwork(SolsaVelScannerCode Code)
        {
            return ScanNetwork(Code, DEFAULT_RESPONSE_TIMEOUT);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public List<SolsaVelInfo> ScanNetwork(SolsaVelScannerCode Code, TimeSpan Timeout)
        {
            // The Timeout parameter hides the int Timeout field. It serves both as the timeout of
            // each ReceiveFrom call and as the overall limit checked after each reply.
            List<SolsaVelInfo> parsedData = new List<SolsaVelInfo>();

            bool socketException = false;

            byte[] send = SetRequest(Code);

            // A null request means SetRequest failed; no socket is opened and an empty list is
            // returned.
            if (send != null)
            {
                using (Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    try
                    {
                        // bind listening socket to any address and provided port number
                        IPEndPoint bindEP = new IPEndPoint(IPAddress.Any, _ListenPort);

                        // The listener is bound before the broadcast goes out so that early
                        // replies are not missed; if the port is taken, Bind throws and the error
                        // is wrapped below.
                        listener.Bind(bindEP);
                        listener.ReceiveTimeout = (int)Timeout.TotalMilliseconds;

                        EndPoint listenEP = bindEP;

                        sender.EnableBroadcast = true;
                        sender.Connect(new IPEndPoint(IPAddress.Broadcast, _SendPort));

                        sender.Send(send);

                        bool err = false;

                        int responseSize = 0;

                        byte[] responseBuffer = new byte[4096];

                        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

                        do
                        {
                            // Reset on each pass so that a receive that throws leaves 0, which
                            // ends the loop through the while condition.
                            responseSize = 0;
                            try
                            {
                                responseSize = listener.ReceiveFrom(responseBuffer, ref listenEP);
                                // The limit is checked only after a datagram arrives, so a steady
                                // stream of replies still stops once the limit has elapsed; this
                                // last datagram is still parsed.
                                if (sw.Elapsed >= Timeout)
                                {
                                    sw.Stop();
                                    err = true;
                                }
                            }
                            catch (SocketException e)
                            {
                                switch (e.SocketErrorCode)
                                {
                                    case SocketError.TimedOut:
                                        err = true;
                                        break;
                                    // An oversized datagram is traced rather than thrown; the loop
                                    // still ends because responseSize is 0.
                                    case SocketError.MessageSize:
                                        System.Diagnostics.Trace.TraceError(e.ToString());
                                        break;
                                    default:
                                        throw;
                                }
                            }

                            // Fix for the loopback issue - on localhost socket sent components itself
                            if (responseSize > (SIGNATURE.Length + 4))
                            {
                                // Only replies longer than the 12-byte header are parsed, so a
                                // copy of this scanner's own 12-byte broadcast received on the
                                // same host is skipped.
                                parsedData.AddRange(ParseResponse(responseBuffer, responseSize));
                            }
                        } while (responseSize > 0 && err == false);
                    }
                    catch (SocketException ex)
                    {
                        switch (ex.SocketErrorCode)
                        {
                            // HostUnreachable is not fatal; the flag sends the request to the
                            // loopback address below instead.
                            case SocketError.HostUnreachable:
                                socketException = true;
                                break;
                            default:
                                throw new ScanNetworkException("Failed to scan local network for PQSCADA components.", ex);
                        }

                    }
                    catch (Exception ex)
                    {
                        throw new ScanNetworkException("Failed to scan local network for PQSCADA components.", ex);
                    }
                }
            }

            // Runs after the using block has closed both sockets, so GetLocalHost can bind the
            // same listen port again.
            if (socketException)
            {
                // Get local host server standard parameters

                GetLocalHost(parsedData, send, Timeout);
            }

            return parsedData;
        }

        private static List<SolsaVelInfo> ParseResponse(byte[] response, int size)
        {
            List<SolsaVelInfo> parsedData = new List<SolsaVelInfo>();

            // Rejects a null buffer, a reply shorter than the 12-byte header, or a size beyond the
            // buffer, so the header reads below stay in range.
            if (response == null || size < SIGNATURE.Length + 4 || size > response.Length)
                return parsedData;

            // Byte 2 selects the reply layout, 1 or 2; any other value yields an empty list.
            int command = response[2];
            switch (command)
            {
                case 1:  // first response structure
                    byte code = response[3];
                    // Layout 1 also needs byte 3 to equal CODE.
                    if (!code.Equals(CODE))
                    {
                        System.Diagnostics.Trace.TraceWarning("ComponentScanner: Codes mismatch, expected: {0}, received: {1}. This means the response is not from the expected source", CODE, code);
                        return parsedData;
                    }

                    byte[] Signature = new byte[SIGNATURE.Length];
                    Array.Copy(response, 4, Signature, 0, SIGNATURE.Length);

                    // Bytes 4 to 11 are decoded as ASCII and must equal SIGNATURE exactly, case
                    // included.
                    string RecievedSignature = Encoding.ASCII.GetString(Signature);
                    if (!RecievedSignature.Equals(SIGNATURE))
                    {
                        System.Diagnostics.Trace.TraceWarning("ComponentScanner: Signatures mismatch, expected: {0}, received: {1}. This means the response is not from the expected source", SIGNATURE, RecievedSignature);
                        return parsedData;
                    }

                    /////// Parse response structures
                    int pos = 12;
                    // Records follow the header back to back, and each starts with a byte giving
                    // its total length, that byte included. Example: with size 40 and a length of
                    // 20 at offset 12, the record is bytes 12 to 31; a length of 8 at offset 32
                    // then takes pos to 40 and ends the loop.
                    while (pos < size)
                    {
                        // get size
                        int fSize = response[pos];
                        // A zero length would never advance pos, and a length past the received
                        // bytes would read beyond the reply, so either one stops parsing but keeps
                        // the records already read.
                        if (fSize == 0 || fSize > size - pos)
                            break;
                        byte[] singleResponse = new byte[fSize];
                        Array.Copy(response, pos, singleResponse, 0, fSize);

                        SolsaVelInfo parsedResponse = SolsaVelInfo.Parse1(singleResponse);
                        parsedData.Add(parsedResponse);

                        pos += fSize;
                    }
                    break;
                case 2:
                    byte code2 = response[3];

                    Signature = new byte[SIGNATURE.Length];
                    Array.Copy(response, 4, Signature, 0, SIGNATURE.Length);

                    RecievedSignature = Encoding.ASCII.GetString(Signature);
                    if (!RecievedSignature.Equals(SIGNATURE))
                    {
                        System.Diagnostics.Trace.TraceWarning("ComponentScanner: Signatures mismatch, expected: {0}, received: {1}. This means the response is not from the expected source", SIGNATURE, RecievedSignature);
                        return parsedData;
                    }

                    /////// Parse response structures
                    pos = 12;
                    while (pos < size)
                    {
                        // get size
                        int fSize = response[pos];
                        if (fSize == 0 || fSize > size - pos)
                            break;
                        byte[] singleResponse = new byte[fSize];
                        Array.Copy(response, pos, singleResponse, 0, fSize);

                        // Same record walk as layout 1, but each record is decoded with Parse2.
                        SolsaVelInfo parsedResponse = SolsaVelInfo.Parse2(singleResponse);
                        parsedData.Add(parsedResponse);

                        pos += fSize;
                    }
                    break;
            }
            return parsedData;
        }

        /// <summary>
        /// Sends the request to the loopback address on the send port and reads exactly one reply,
        /// so a second local responder would be missed. Any failure, including a receive timeout,
        /// is printed and thrown as ScanNetworkException.
        /// </summary>
        private void GetLocalHost(List<SolsaVelInfo> components, byte[] request, TimeSpan Timeout)
        {
            try
            {
                using (Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    IPEndPoint bindEP = new IPEndPoint(IPAddress.Any, _ListenPort);

                    EndPoint listenEP = bindEP;

                    int responseSize = 0;
                    byte[] responseBuffer = new byte[1024];

                    listener.ReceiveTimeout = (int)Timeout.TotalMilliseconds;
                    listener.Bind(bindEP);

                    sender.Connect(new IPEndPoint(IPAddress.Loopback, _SendPort));

                    sender.Send(request);
                    try
                    {
                        responseSize = listener.ReceiveFrom(responseBuffer, ref listenEP);
                        components.AddRange(ParseResponse(responseBuffer, responseSize));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        throw new ScanNetworkException("Failed to scan local host for PQSCADA components.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw new ScanNetworkException("Failed to scan local host for PQSCADA components.", ex);
            }
        }

        /// <summary>
        /// Builds the 12-byte request: byte 0 is 0, byte 1 is the total length 12, byte 2 is the
        /// command 1, byte 3 is the scanner code cast to a byte, and bytes 4 to 11 hold the ASCII
        /// signature. Any exception turns the result into null.
        /// </summary>
        private byte[] SetRequest(SolsaVelScannerCode Code)
        {
            byte[] request = new byte[SIGNATURE.Length + 4];

            try
            {
                //FIRST PART OF SIGNATURE - Size of SIGNATURE
                request[0] = 0;
                request[1] = (byte)(SIGNATURE.Length + 4);

                //SECOND PART OF SIGNATURE - general / PC Scanner
                request[2] = 1;
                request[3] = (byte)Code;

                //THIRD PART OF SIGNATURE - Unique SIGNATURE
                byte[] sign = new byte[SIGNATURE.Length];
                sign = Encoding.ASCII.GetBytes(SIGNATURE);

                // Copies signature byte i - 4 to request byte i, so i = 4 takes the first
                // character and i = 11 the last.
                for (int i = 4; i < SIGNATURE.Length + 4; i++)
                {
                    request[i] = sign[i - 4];
                }
            }
            catch
            {
                request = null;
            }
            return request;
        }


    }
}
