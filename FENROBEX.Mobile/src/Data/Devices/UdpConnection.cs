/*
 * Builds the 13-byte discovery request and runs one NetworkConnection broadcast on a worker task,
 * returning the devices found paired with localIP. Nothing here assigns localIP, so the tuple's
 * first item is null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Data.Devices
{
	public class UdpConnection
	{
		#region Consts

		/// <summary>
		///     Signature in UDP Packet
		/// </summary>
		private const String SIGNATURE = "ElG4BPro";

		#endregion

		#region UDP Discover Helper Functions

		public static async Task<Tuple<IPAddress, List<DeviceInfo>>> UDPBroadcast()
		{
			List<DeviceInfo> devices = new List<DeviceInfo>();

			IPAddress localIP = null;

			// Layout: bytes 0 to 3 are the header, bytes 4 to 11 the ASCII signature (8
			// characters), and byte 12 the command version; 8 + 5 = 13 matches the length written
			// into byte 1.
			var request = new byte[SIGNATURE.Length + 5];
			request[0] = 0; // host -- broadcasting
			request[1] = 13; // length of command
			request[2] = 3; // command no
			request[3] = 1; // get command code
			var temp = Encoding.ASCII.GetBytes(SIGNATURE);
			for (var i = 4; i < SIGNATURE.Length + 4; i++)
			{
				request[i] = temp[i - 4];
			}
			request[SIGNATURE.Length + 4] = 2; // version number of this command

			List<NetworkConnection> tmpNetworkCons;
			
				var tskList = new List<Task>();

				tmpNetworkCons = new List<NetworkConnection>();
				var networkCon = new NetworkConnection(localIP);
				var tsk = Task.Run(() => networkCon.BroadcastToSelectedNetwork(request));
				tskList.Add(tsk);
			

			try
			{
				// Any exception from the task is swallowed by the empty catch, and whatever is
				// already in devices is returned.
				await Task.WhenAll(tskList);

				foreach (Task<List<DeviceInfo>> task in tskList)
				{
				  List<DeviceInfo> deviceList = task.Result;
          devices.AddRange(deviceList);
          
        }
			}
			catch { }
			
      return new Tuple<IPAddress, List<DeviceInfo>>(localIP, devices);
		}

		#endregion
	}
}
