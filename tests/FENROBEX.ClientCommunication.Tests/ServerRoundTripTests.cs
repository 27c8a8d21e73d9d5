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
