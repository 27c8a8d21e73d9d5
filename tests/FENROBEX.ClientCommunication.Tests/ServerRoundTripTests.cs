using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using FENROBEX.Client.Communication.FENROBEX.Proxy;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Service;
using Xunit;

namespace FENROBEX.ClientCommunication.Tests
{
    /// <summary>
    /// The server (143) started as its service host starts it, over plain http: 112's FENROBEX.config in the
    /// development data folder (SCADA_ENV=development: &lt;repo&gt;/bin/FENROBEX), the binding of this folder's App.config,
    /// then OpenServiceHost, Init, Start. Only the port is changed, to a free one, through the server's own setting.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        public readonly FENROBEXServiceServer Server;
        public readonly int Port;

        public RunningServer()
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            string dataFolder = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX");
            Directory.CreateDirectory(dataFolder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FENROBEX.config"), Path.Combine(dataFolder, "FENROBEX.config"), true);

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
        }
    }

    public class ServerRoundTripTests : IClassFixture<RunningServer>
    {
        private readonly RunningServer _running;

        public ServerRoundTripTests(RunningServer running)
        {
            _running = running;
        }

        [Fact]
        public void TheClientIdentifiesTheServerAndGetsItsAnswerToARequest()
        {
            // The http proxy as ServerProxyFactory builds it for http://<server>:<port>.
            var client = new FENROBEXServerClient(new BasicHttpBinding("FENROBEXServerBasicHttpBinding_IPQSServer"),
                new EndpointAddress("http://localhost:" + _running.Port + "/FENROBEX5"));

            var identified = client.IdentifyRequest(new IdentifyRequest(Guid.NewGuid()));
            Assert.Equal(PQZStatus.OK, identified.ResponseStatus);
            Assert.Equal(new Guid("5b0f3c2e-6f1d-4c39-9a57-1d0e6f2b7a41"), identified.Response.ServerGuid);
            Assert.Equal(RunningStatus.Running, identified.Response.Status);
            Assert.Equal(new Version(5, 0, 0, 0), identified.Response.ProductVersion);

            // A log-in as the client writes it in PQZ XML. No licence is installed here, and the enterprise server's
            // licence check answers every record that needs one with LICENSE_INVALID.
            var credentials = new ConfigurationParameterAndValueContainer();
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, "admin");
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, "admin");
            var request = new FENROBEXRequest();
            request.AddRecord(new OperationRequestRecord(null, OperationType.ClientLogIn, credentials));
            var response = (FENROBEXResponse)PQZxmlReader.ReadMessage(client.RequestXML(PQZxmlWriter.WriteMessage(request, true)));
            Assert.Equal(1, response.RecordsCount);
            Assert.Equal(PQZStatus.LICENSE_INVALID, ((ErrorRecord)response.GetRecord(0)).Status);
            client.CloseConnection();
        }
    }
}
