/*
 * Sets the Timeout property on every request this WebClient creates.
 */
using System;
using System.Net;

namespace FENROBEX.Server.Common.Network
{
	public class WebClientEx : WebClient
	{
		public int Timeout { get; set; }

		protected override WebRequest GetWebRequest(Uri address)
		{
			var request = base.GetWebRequest(address);

			request.Timeout = Timeout;

			return request;
		}
	}
}
