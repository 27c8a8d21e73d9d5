using System;
using System.ServiceModel;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Service;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    /// <summary>
    /// The local server as 112 starts it (OpenServiceHost, Init, Start) on a server database made as CreateServer makes
    /// it, called over the BasicHttp endpoint of 112's App.config (Mono's WCF client can't open named pipes).
    /// The sources hold placeholders for the default master-admin password and salt, so the database is given the
    /// master-admin password the way the server stores a changed one.
    /// </summary>
    public class LocalServerTests
    {
        [Theory]
        [InlineData(DataBaseType.SQLite)]
        [InlineData(DataBaseType.PostgreSQL)]
        public void TheStartedLocalServerIdentifiesItselfAndLogsTheMasterAdminIn(DataBaseType type)
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            Guid serverGuid = Guid.NewGuid();
            FENROBEXServiceServer server = new FENROBEXServiceServer(true, "Europe", "en-US");
            FENROBEXGlobalConfigurations.Instance.ServerGuid = serverGuid;
            ConfigurationParameterAndValueContainer database = new ConfigurationParameterAndValueContainer();
            database.AddParamWithValue(StandardConfigurationEnum.DataBaseType, type.ToString());
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerUserName, "127.0.0.1");
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerUserPassword, "fenrobex");
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerPassword, Encryption.EncryptWithTripleDES("fenrobex"));
            SolsaVelsManager.Instance.CreateServer(database);
            FENROBEXServerDAL dal = SolsaVelsManager.Instance.ServerDAL;
            try
            {
                string key, salt;
                Encryption.GenerateKeyAndSalt("secret", out key, out salt);
                dal.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminPassword, new FENROBEXValue<string>(Encryption.EncryptConstWithTripleDESWithKey(key), FENROBEXType.STRING)));
                dal.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminSalt, new FENROBEXValue<string>(salt, FENROBEXType.STRING)));
                server.OpenServiceHost();
                server.Init();
                server.Start();

                var factory = new ChannelFactory<IPQSServer>(new BasicHttpBinding("FENROBEXServerBasicHttpBinding"), "http://localhost:8081/FENROBEX5Local");
                IPQSServer client = factory.CreateChannel();
                string identity = client.IdentifyRequestXML();
                Assert.Contains("<ServerGuid>" + serverGuid + "</ServerGuid>", identity);
                Assert.Contains("<Status>Running</Status>", identity);

                ConfigurationParameterAndValueContainer credentials = new ConfigurationParameterAndValueContainer();
                credentials.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, "admin");
                credentials.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, "secret");
                FENROBEXRequest request = new FENROBEXRequest();
                request.AddRecord(new OperationRequestRecord(null, OperationType.ClientLogIn, credentials));
                FENROBEXResponse response = (FENROBEXResponse)PQZxmlReader.ReadMessage(client.RequestXML(PQZxmlWriter.WriteMessage(request, true)));
                OperationResponseRecord opened = (OperationResponseRecord)response.GetRecord(0);
                Assert.Equal(PQZStatus.OK, opened.Status);
                Assert.NotEqual(Guid.Empty, Guid.Parse(opened.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID)));
                factory.Close();
            }
            finally
            {
                server.Stop();
                server.CloseServiceHost();
                if (type == DataBaseType.SQLite)
                    SolsaVelsManager.Instance.RemoveServer();
                else
                {
                    // RemoveServer's script (ALTER, SELECT and DROP DATABASE in one command) is refused by PostgreSQL 14+;
                    // the data folder is left without a database, as RemoveServer leaves it.
                    using (DataAgent master = new PostgreSQLDataAgent(dal.ConnectionString).GetMasterDataAgent())
                        master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + new PostgreSQLDataAgent(dal.ConnectionString).DatabaseName + " WITH (FORCE)"));
                    FENROBEXGlobalConfigurations.Instance.DataSourceConnectionString = string.Empty;
                }
            }
        }
    }
}
