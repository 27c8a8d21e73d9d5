/*
 * A WebClient that applies its Timeout to every request it creates, six minutes by default.
 */
using System;
using System.Net;

namespace FENROBEX.Data.Network
{
	public sealed class TimeoutSupportedWebClient : WebClient
	{
		public TimeSpan Timeout { get; set; }

		public TimeoutSupportedWebClient()			
		{
			this.Timeout = TimeSpan.FromMinutes(6);
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			var request = base.GetWebRequest(address);
			// The value is read each time a request is created, so a change affects later
			// requests.
			request.Timeout = (int)Timeout.TotalMilliseconds;
			
			return request;
		}
	}
}
