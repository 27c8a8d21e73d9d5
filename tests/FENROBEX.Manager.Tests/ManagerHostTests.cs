using System;
using System.Net;
using System.Net.Sockets;
using FENROBEX.Server.Common.Proxy;
using Xunit;

namespace FENROBEX.Manager.Tests
{
    /// <summary>
    /// The manager's own WCF host (CreateServiceHost, OpenServiceHost: basic HTTP at Manager.config's address, with
    /// the binding and switches of this project's App.config) answering FENROBEX.Server.Common's FENROBEXManagerProxy
    /// as the WinForms client (FENROBEX.Client.Winform) calls it when a server is added.
    /// </summary>
    public class ManagerHostTests
    {
        [Fact]
        public void TheManagersServiceHostAnswersTheClientsManagerProxy()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Uri url = new Uri("http://127.0.0.1:" + port + "/FENROBEXManager");
            string dir = ManagerTests.DataFolder(config =>
            {
                config.HttpBaseHostAdressURIString = url.ToString();
                config.EnableNamedPipeHost = false;
            });
            FENROBEXManager manager = ManagerTests.Start(dir);
            manager.CreateServiceHost();
            manager.OpenServiceHost();
            try
            {
                using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(url, FENROBEXProxyFactory.Bindings.BasicHttp, FENROBEX.Server.Common.Security.SecurityMode.Low))
                {
                    Assert.Equal("Pong", proxy.Ping());
                    // No server before InitServer.
                    Assert.Null(proxy.GetServerDescriptor());
                }
            }
            finally
            {
                manager.CloseServiceHost();
                System.IO.Directory.Delete(dir, true);
            }
        }
    }
}
