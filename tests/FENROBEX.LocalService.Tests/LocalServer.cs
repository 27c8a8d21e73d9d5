using System;
using System.IO;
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

namespace FENROBEX.LocalService.Tests
{
    /// <summary>
    /// The local server as 112 starts it (OpenServiceHost, Init, Start) in the development data folder, on a server
    /// database made by the server's own CreateServer. The sources hold placeholders for the default master-admin
    /// password and salt, so the database is given the master-admin password "secret" the way the server stores a
    /// changed one.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public readonly FENROBEXServiceServer Server;
        public readonly Guid ServerGuid = Guid.NewGuid();
        private readonly DataBaseType _type;
        private readonly FENROBEXServerDAL _dal;
        private readonly string _configurationFile;
        private readonly byte[] _configuration;

        public LocalServer(DataBaseType type)
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            _type = type;
            // The server rewrites the data folder's FENROBEXLocal.config (its version, then the database's type and
            // connection): Dispose puts the file back.
            _configurationFile = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX", "FENROBEXLocal.config");
            _configuration = File.ReadAllBytes(_configurationFile);
            Server = new FENROBEXServiceServer(true, "Europe", "en-US");
            FENROBEXGlobalConfigurations.Instance.ServerGuid = ServerGuid;
            ConfigurationParameterAndValueContainer database = new ConfigurationParameterAndValueContainer();
            database.AddParamWithValue(StandardConfigurationEnum.DataBaseType, type.ToString());
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerUserName, "127.0.0.1");
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerUserPassword, "fenrobex");
            database.AddParamWithValue(StandardConfigurationEnum.SQLServerPassword, Encryption.EncryptWithTripleDES("fenrobex"));
            SolsaVelsManager.Instance.CreateServer(database);
            _dal = SolsaVelsManager.Instance.ServerDAL;
            string key, salt;
            Encryption.GenerateKeyAndSalt("secret", out key, out salt);
            _dal.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminPassword, new FENROBEXValue<string>(Encryption.EncryptConstWithTripleDESWithKey(key), FENROBEXType.STRING)));
            _dal.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.MasterAdminSalt, new FENROBEXValue<string>(salt, FENROBEXType.STRING)));
            Server.OpenServiceHost();
            Server.Init();
            Server.Start();
        }

        /// <summary>The PQZ XML of the master admin's log-in request.</summary>
        public static string LogInRequest()
        {
            ConfigurationParameterAndValueContainer credentials = new ConfigurationParameterAndValueContainer();
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, "admin");
            credentials.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, "secret");
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(new OperationRequestRecord(null, OperationType.ClientLogIn, credentials));
            return PQZxmlWriter.WriteMessage(request, true);
        }

        public void Dispose()
        {
            // The components a test added (their databases and folders under the data folder's SolsaVels) go first:
            // the server is removed only without components.
            SolsaVelsManager.Instance.DeleteAllLocalComponents(Guid.Empty);
            Server.Stop();
            Server.CloseServiceHost();
            if (_type == DataBaseType.SQLite)
                SolsaVelsManager.Instance.RemoveServer();
            else
            {
                // RemoveServer's script (ALTER, SELECT and DROP DATABASE in one command) is refused by PostgreSQL 14+:
                // the database and the server's folders are removed here, as RemoveServer removes them.
                using (DataAgent master = new PostgreSQLDataAgent(_dal.ConnectionString).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + new PostgreSQLDataAgent(_dal.ConnectionString).DatabaseName + " WITH (FORCE)"));
                FENROBEXGlobalConfigurations.Instance.DataSourceConnectionString = string.Empty;
                Directory.Delete(Path.Combine(SolsaVelsManager.Instance.ServersBaseDirectory, "Server_" + _dal.ServerGuid.ToString("N")), true);
            }
            File.WriteAllBytes(_configurationFile, _configuration);
        }
    }
}
