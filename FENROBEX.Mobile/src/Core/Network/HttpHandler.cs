/*
 * Builds the HTTP message handler for network calls: AndroidClientHandler with its SSL socket
 * factory replaced by the platform default factory, using the caller's timeout as the TLS
 * handshake timeout.
 */
using System;
using Android.Net;
using Javax.Net.Ssl;
using Xamarin.Android.Net;

namespace FENROBEX.Mobile.Core.Network
{
    class HttpHandler
    {
        public static System.Net.Http.HttpMessageHandler GetHttpHandler(TimeSpan timeout)
        {
            // The timeout is cut to whole milliseconds, so TimeSpan.FromSeconds(30) becomes 30000.
            return new TimeoutSslClientHandler((int)timeout.TotalMilliseconds);
        }

        private class TimeoutSslClientHandler : AndroidClientHandler
        {
            int TimeoutInMillsec;
            internal TimeoutSslClientHandler(int timeoutInMillsec)
            {
                TimeoutInMillsec = timeoutInMillsec;
            }

            protected override SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection)
            {
                // Android's SSLCertificateSocketFactory.GetDefault takes a handshake timeout in
                // milliseconds, and null means no SSL session cache.
                return SSLCertificateSocketFactory.GetDefault(TimeoutInMillsec, null);
            }
        }
    }
}
