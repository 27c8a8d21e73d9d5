using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using Xunit;

namespace FENROBEX.ClientCommunication.Tests
{
    public class FENROBEXServerClientTests
    {
        // The client's http proxy as ServerProxyFactory builds it: the binding named in App.config, the server URL as endpoint.
        static FENROBEXServerClient CreateHttpClient(int port, TimeSpan timeout)
        {
            var binding = new BasicHttpBinding("FENROBEXServerBasicHttpBinding_IPQSServer") { SendTimeout = timeout, ReceiveTimeout = timeout };
            return new FENROBEXServerClient(binding, new EndpointAddress("http://localhost:" + port + "/FENROBEX5"));
        }

        [Fact]
        public void IdentifyReportsServerNotFoundWhenNobodyListensAndTimeOutWhenTheServerKeepsSilent()
        {
            // CommunicationService probes the other ports on any status but OK, and the views show TIME_OUT as "Timeout".
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var closed = CreateHttpClient(port, TimeSpan.FromSeconds(10)).IdentifyRequestAsync(new IdentifyRequest(Guid.NewGuid())).Result;
            Assert.Equal(PQZStatus.ServerNotFound, closed.ResponseStatus);
            Assert.Null(closed.Response);

            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var silent = CreateHttpClient(port, TimeSpan.FromSeconds(1)).IdentifyRequestAsync(new IdentifyRequest(Guid.NewGuid())).Result;
                Assert.Equal(PQZStatus.TIME_OUT, silent.ResponseStatus);
                Assert.Null(silent.Response);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
