/*
 * Discovers units by broadcasting a UDP request to port 885 and turning each reply into a
 * DeviceInfo. BroadcastToSelectedNetwork sends once, then receives until a receive times out or
 * about four seconds have passed, parsing replies with DeviceInfo.Create and skipping duplicates.
 * ResetDeviceInSelectedNetwork broadcasts a given request three times. Each method opens and
 * disposes its own UdpClient, so no socket is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FENROBEX.Mobile.Data.Devices
{
    public class NetworkConnection
    {
		#region Fields
		/// <summary>
		/// UDP PORT
		/// </summary>
    private const int PORT = 885;

    private const int CLIENT_PORT = 14000;

    /// <summary>
    /// UDP send time out
    /// </summary>
    private const int SEND_TIMEOUT = 6000;

    /// <summary>
		/// UDP receive time out
		/// </summary>
    private const int RECEIVE_TIMEOUT = 6000;

    private IPAddress _ip;

    #endregion

    #region Constructor

    public NetworkConnection(IPAddress ip)
    {
      _ip = ip;
    }

		#endregion

		#region Methods

		/// <summary>
		/// UDP unit devices discovery, fetch all the device on current wifi network.
		/// </summary>
		public List<DeviceInfo> BroadcastToSelectedNetwork(byte[] request)
    {
        List<DeviceInfo> deviceList = new List<DeviceInfo>();

        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        TimeSpan ts;
        bool returnFlag = false;

        byte[] rBuffer = new byte[1024];

        try
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, PORT);
            using (UdpClient udpClient = new UdpClient())
            {
                udpClient.EnableBroadcast = true;

                var anyLocalBroadcast = new IPEndPoint(IPAddress.Broadcast, PORT);
                udpClient.Client.SendTimeout = SEND_TIMEOUT;
                udpClient.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
                
                try
                {
                    udpClient.Send(request, request.Length, anyLocalBroadcast);
                }
                catch 
                {
                    return deviceList;
                }

                // A socket error other than a timeout leaves returnFlag false, so only a timeout
                // or the elapsed-time check below ends the loop.
                while (!returnFlag)
                {
                    try
                    {
                        rBuffer = udpClient.Receive(ref remote);
                    }
                    catch (SocketException se)
                    {
                        if (se.SocketErrorCode == SocketError.TimedOut) //10060
                        {
                            returnFlag = true;
                        }
                    }
                    // Requiring more than 31 bytes, one more than Create's own minimum, ensures
                    // some description text follows the fixed header; a reply that Create cannot
                    // parse is traced and skipped.
                    if (!returnFlag && rBuffer.Length > 31)
                    {
                        try
                        {
                            DeviceInfo info = DeviceInfo.Create(rBuffer);
                            // DeviceInfo.Equals compares the ten parsed string fields, so a unit
                            // that answers twice is listed once.
                            if (!deviceList.Contains(info))
                            {
                                deviceList.Add(info);
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.Message);
                        }
                    }

                    ts = stopwatch.Elapsed;
                    // The limit is 6000 * 2 / 3 = 4000 ms, but it is checked only after each
                    // Receive, which can block for up to 6000 ms, so a call can last up to about
                    // 10 s.
                    if (ts.TotalMilliseconds > SEND_TIMEOUT * 2 / 3)
                    {
                        returnFlag = true;
                        stopwatch.Stop();
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        return deviceList;
    }

    /// <summary>
    /// UDP unit button reset
    /// </summary>
    public void ResetDeviceInSelectedNetwork(byte[] request)
    {
      IPEndPoint remote = new IPEndPoint(IPAddress.Any, PORT);
      // Binds to local port 885 on all addresses; errors from binding or sending are not caught
      // here and reach the caller.
      using (UdpClient udpClient = new UdpClient(remote))
      {
        udpClient.EnableBroadcast = true;

        var anyLocalBroadcast = new IPEndPoint(IPAddress.Broadcast, PORT);
        udpClient.Client.SendTimeout = SEND_TIMEOUT;
        udpClient.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
        // Sleeps 400 ms between sends but not after the third.
        for (int i = 0; i < 3; i++)
        {
          udpClient.Send(request, request.Length, anyLocalBroadcast);
          if(i != 2)
            Thread.Sleep(400);
        }
      }    
    }
		#endregion
	}
}
