/*
 * Holds the connection URL and refuses a null or empty one when constructed.
 */
using System;

namespace FENROBEX.Server.EmbededGateway
{
    public class ConnectionConfiguration
    {
        public ConnectionConfiguration(String url)
        {
            // An empty string also raises ArgumentNullException, not ArgumentException.
            if (String.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            this.URL = url;
        }

        public String URL { get; set; }
    }
}
