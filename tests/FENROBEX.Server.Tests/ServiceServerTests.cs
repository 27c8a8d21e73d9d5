using System;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Service;
using Xunit;

// The server's managers are process-wide singletons: the test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENROBEX.Server.Tests
{
    /// <summary>
    /// A client's PQZ XML request answered by FENROBEXServiceServer.RequestXML (the method its WCF
    /// contract exposes), called directly: PQZ XML reader, FENROBEXManager, request manager, writer.
    /// </summary>
    public class ServiceServerTests
    {
        private static FENROBEXRecordBase Answer(FENROBEXServiceServer server, string requestXml)
        {
            FENROBEXResponse response = (FENROBEXResponse)PQZxmlReader.ReadMessage(server.RequestXML(requestXml));
            Assert.Equal(1, response.RecordsCount);
            return response.GetRecord(0);
        }

        [Fact]
        public void ALocalServerAnswersLogInRequestsOnceStartedAndUnreadableRequestsAtOnce()
        {
            FENROBEXServiceServer server = new FENROBEXServiceServer(true, "Europe", "en-US");
            ConfigurationParameterAndValueContainer credentials = new ConfigurationParameterAndValueContainer();
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, "nobody");
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, "wrong");
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(new OperationRequestRecord(null, OperationType.ClientLogIn, credentials));
            string logIn = PQZxmlWriter.WriteMessage(request, true);

            Assert.Equal(PQZStatus.ReadMessageError, ((ErrorRecord)Answer(server, "<Req><Record>")).Status);
            // Not started yet: every record is refused before the licence or the session is looked at.
            Assert.Equal(PQZStatus.FatalError, ((ErrorRecord)Answer(server, logIn)).Status);

            server.Start();
            Assert.Contains("<Status>Running</Status>", server.IdentifyRequestXML());
            OperationResponseRecord opened = (OperationResponseRecord)Answer(server, logIn);
            Assert.Equal(PQZStatus.PasswordOrUserNameNotValid, opened.Status);
            Assert.Equal(Guid.Empty.ToString(), opened.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID));
        }
    }
}
