using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Service;

namespace FENROBEX.ClientCommunication.Tests
{
    /// <summary>
    /// The server (FENROBEX.Server) started as its service host starts it, over plain http: FENROBEX.LocalService's
    /// FENROBEX.config in the development data folder (SCADA_ENV=development: &lt;repo&gt;/bin/FENROBEX), the binding
    /// of this folder's App.config, then OpenServiceHost, Init, Start. Only the port is changed, to a free one, through
    /// the server's own setting.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        public readonly FENROBEXServiceServer Server;
        public readonly int Port;
        private readonly string _configuration;

        public RunningServer()
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            string dataFolder = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX");
            Directory.CreateDirectory(dataFolder);
            _configuration = Path.Combine(dataFolder, "FENROBEX.config");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FENROBEX.config"), _configuration, true);

            Server = new FENROBEXServiceServer(false, "Europe", "en-US");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            FENROBEXGlobalConfigurations.Instance.ServiceHttpPort = Port;
            Server.OpenServiceHost("", false);
            Server.Init();
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
            Server.CloseServiceHost();
            // The server rewrote the data folder's FENROBEX.config (its port): the shipped file goes back.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FENROBEX.config"), _configuration, true);
        }
    }
}
