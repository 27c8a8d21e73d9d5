/*
 * Answers UDP discovery requests for this server. A background service with one periodic
 * operation, ListenAndResponse, waits on a UDP socket bound to any local address on the listen
 * port. It checks the request's signature and type byte, then sends a header followed by the
 * serialized server info to the requester's address on the send port. The socket is created in
 * OnBeforeThreadStart and closed in OnStopping or OnDisposing. While the status is Pausing, each
 * finished pass, whether it timed out or replied, calls Run for the same operation again, and
 * entering Pausing starts that loop.
 */
using FENROBEX.Logger;
using FENROBEX.Server.Common.Network.SolsaVel;
using FENROBEX.Server.Common.Threading;
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using FENROBEX.Server.Common;
using System.Net;
using System.Net.Sockets;

namespace FENROBEX.Server
{
   // Broadcast for listen to any client request.
    class ServerPublicizeHandler : BackgroundServiceHandler
    {
        /// <summary>
        /// Used by the two-argument constructor: requests arrive on the listen port and replies go
        /// to the requester's address on the send port.
        /// </summary>
        private const int DEFAULT_LISTEN_PORT = 886;
        private const int DEFAULT_SEND_PORT = 885;
        private const string SIGNATURE = "ElPQBPro";
        public enum ServerPublicizeHandlerOperation
        {
            ListenAndResponse = 1
        }

        /// <summary>
        /// Applied as the listener's ReceiveTimeout; when it elapses ReceiveFrom returns -1 instead
        /// of throwing.
        /// </summary>
        private const int DEFAULT_WAIT_TIME_FOR_RESPONSE_IN_MS = 15000; //15 sec
       
        /// <summary>
        /// Target is read again on every reply in ServerToByteArray.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEXServer> _Parent;
        private SolsaVelLog _Logger;
        private int _ListenPort;
        private int _SendPort;

        private Socket _Listener;
        /// <summary>
        /// Starts as the any-address bind endpoint; each ReceiveFrom overwrites it with the
        /// sender's endpoint, whose Address the reply uses.
        /// </summary>
        private EndPoint _ListenerEndPoint;

        public ServerPublicizeHandler(FENROBEXServer Parent, SolsaVelLog Logger, int ListenPort, int SendPort) : base("Component Publicize Handler", TimeSpan.FromSeconds(60))
        {
            _Parent = (FENROBEX.Server.Common.WeakReference<FENROBEXServer>)Parent;
            _Logger = Logger;
            _ListenPort = ListenPort;
            _SendPort = SendPort;

            SetPeriodicOperation((int)ServerPublicizeHandlerOperation.ListenAndResponse, TimeSpan.FromSeconds(60), false);
        }

        public ServerPublicizeHandler(FENROBEXServer Parent, SolsaVelLog Logger) : this(Parent, Logger, DEFAULT_LISTEN_PORT, DEFAULT_SEND_PORT)
        {
        }

        private void ListenAndResponse()
        {
            try
            {
                byte[] receiveBuffer = new byte[1024];
                // Blocks for up to 15 seconds.
                int rec = ReceiveFrom(ref receiveBuffer);
                if (rec == -1)
                {
                    // Request receive timeout.
                    if (ServiceStatus == BackgroundServiceStatus.Pausing) Run((int)ServerPublicizeHandlerOperation.ListenAndResponse);
                    return ;
                }

                byte requestType = 0; 
                byte[] signature = new byte[SIGNATURE.Length];

                try
                {
                    if (rec < SIGNATURE.Length) throw new FormatException("Invalid request size");
                    //'ElPQBPro' parsing, 
                    Array.Copy(receiveBuffer, 4, signature, 0, SIGNATURE.Length);
                    string data = Encoding.ASCII.GetString(signature);
                    if (!data.Equals(SIGNATURE)) throw new FormatException("Invalid signature. value: " + data);

                    // Byte 3 carries the request type and bytes 4 onward carry the signature; only
                    // type 3 is answered, and other types are dropped silently.
                    requestType = receiveBuffer[3];
                    if (requestType != 3) return;
                }
                catch (FormatException)
                {
                    // Malformed requests are dropped without logging.
                    return;
                }

                // The reply header mirrors the request: four leading bytes, then the echoed
                // signature.
                byte[] headerSource = new byte[4 + SIGNATURE.Length];
                headerSource[0] = 0x00;// Intended.
                headerSource[1] = 0x00; // Reserved.
                headerSource[2] = 0x02; // Response.
                headerSource[3] = requestType; // Request.
                for (int i = 0; i < SIGNATURE.Length; i++) headerSource[4 + i] = signature[i];

                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                   
                    // A new socket is opened per reply and sends to the fixed send port, not to
                    // the port the request came from.
                    sender.Connect(((IPEndPoint)_ListenerEndPoint).Address, _SendPort);
                    byte[] source = ServerToByteArray();
                    byte[] fullBuffer = new byte[source.Length + headerSource.Length];
                    Array.Copy(headerSource, 0, fullBuffer, 0, headerSource.Length);
                    Array.Copy(source, 0, fullBuffer, headerSource.Length, source.Length);
                    // Bytes 0 and 1 are overwritten with the first two bytes of the total length,
                    // e.g. a 12-byte header plus a 100-byte payload gives 112, written as 0x70,
                    // 0x00 on little-endian hardware; lengths above 65535 lose their high bytes.
                    byte[] Lentgth = BitConverter.GetBytes(fullBuffer.Length);
                    fullBuffer[0] = Lentgth[0];
                    fullBuffer[1] = Lentgth[1];

                    sender.Send(fullBuffer);
                }
                if (ServiceStatus == BackgroundServiceStatus.Pausing) Run((int)ServerPublicizeHandlerOperation.ListenAndResponse);
            }
            catch (SocketException E)
            {
                _Logger.Report(LogType.Warning, "Publishing handler throw an exception", SolsaVelLog.TagList(LogTag.NetworkEvent), E, "system");
            }
            catch (Exception E)
            {
                _Logger.Report(LogType.Warning, "Publishing handler throw an exception", SolsaVelLog.TagList(LogTag.NetworkEvent), E, "system");
            }
        }

        private byte[] ServerToByteArray()
        {
            SolsaVelInfo data = new SolsaVelInfo()
            {
                Version = _Parent.Target.GetVersion(),
                PhysicalName = _Parent.Target.PhysicalName,
                VirtualName = _Parent.Target.VirtualName,
                Description = "PQSCADA Server",
                Type = SolsaVelInfo.ComponentType.FENROBEXServer
            };

            return data.ToByteArray();
        }

        #region "Events implementation"

        protected override HandlersCollection GetHandlers()
        {
            // The base class dispatches an operation id to its method through this table.
            HandlersCollection retlst = new HandlersCollection(1)
            {
                {(int)ServerPublicizeHandlerOperation.ListenAndResponse, ListenAndResponse}
            };

            return retlst;
        }

        protected override void OnDisposing()
        {
            base.OnDisposing();

            // For clear.
            try
            {
                // Errors while closing are ignored during disposal.
                if (_Listener != null) _Listener.Close();
            } catch { }
        }

        protected override void OnStatusChanged(BackgroundServiceStatus prmNewStatus, BackgroundServiceStatus prmOldStatus)
        {
            base.OnStatusChanged(prmNewStatus, prmOldStatus);

            // Entering Pausing starts the self-repeating listen loop described above.
            if (prmNewStatus == BackgroundServiceStatus.Pausing) Run((int)ServerPublicizeHandlerOperation.ListenAndResponse);
        }

        protected override void OnBeforeThreadStart()
        {
            base.OnBeforeThreadStart();

            _Listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _Listener.ReceiveTimeout = DEFAULT_WAIT_TIME_FOR_RESPONSE_IN_MS;
            IPEndPoint AnyIP = new IPEndPoint(IPAddress.Any, _ListenPort);
            _ListenerEndPoint = (EndPoint)AnyIP;
            _Listener.Bind(_ListenerEndPoint);
        }

        protected override void OnStopping()
        {
            base.OnStopping();
            // Clearing the field lets OnDisposing skip a second Close.
            _Listener.Close();
            _Listener = null;
        }

        [DebuggerStepThrough]
        private int ReceiveFrom(ref byte[] Buffer)
        {
            try
            {
                // The ref argument receives the sender's endpoint, which the reply then uses.
                return _Listener.ReceiveFrom(Buffer, ref _ListenerEndPoint);
            }
            catch (SocketException E)
            { 
                // If the time-out expires (15sec) and no response was received:
                // "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed "
                if (E.ErrorCode == 10060)
                {
                    // Only this timeout code becomes -1; every other socket error is rethrown to
                    // ListenAndResponse, which logs it as a warning.
                    return -1;
                }
                else throw;
            }
        }
        protected override void OnException(int Op, Exception ex)
        {
            // Turns the numeric id into its enum name for the log message.
            string opName = GetOpName(Op, typeof(ServerPublicizeHandlerOperation));
            _Logger.Report(LogType.Error, string.Format("Component publishing handler could not execute operation {0}.", opName), SolsaVelLog.TagList(LogTag.NetworkEvent), ex, "system");
        }

        #endregion
    }
}
