using System;
using System.ServiceModel;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Service;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    /// <summary>
    /// The started local server called over the BasicHttp endpoint of FENROBEX.LocalService's App.config (Mono's WCF
    /// client can't open named pipes), on SQLite and on PostgreSQL.
    /// </summary>
    public partial class LocalServerTests
    {
        [Theory]
        [InlineData(DataBaseType.SQLite)]
        [InlineData(DataBaseType.PostgreSQL)]
        public void TheStartedLocalServerIdentifiesItselfAndLogsTheMasterAdminIn(DataBaseType type)
        {
            using (var local = new LocalServer(type))
            {
                var factory = new ChannelFactory<IPQSServer>(new BasicHttpBinding("FENROBEXServerBasicHttpBinding"), "http://localhost:8081/FENROBEX5Local");
                IPQSServer client = factory.CreateChannel();
                string identity = client.IdentifyRequestXML();
                Assert.Contains("<ServerGuid>" + local.ServerGuid + "</ServerGuid>", identity);
                Assert.Contains("<Status>Running</Status>", identity);

                FENROBEXResponse response = (FENROBEXResponse)PQZxmlReader.ReadMessage(client.RequestXML(LocalServer.LogInRequest()));
                OperationResponseRecord opened = (OperationResponseRecord)response.GetRecord(0);
                Assert.Equal(PQZStatus.OK, opened.Status);
                Assert.NotEqual(Guid.Empty, Guid.Parse(opened.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID)));
                factory.Close();
            }
        }
    }
}
