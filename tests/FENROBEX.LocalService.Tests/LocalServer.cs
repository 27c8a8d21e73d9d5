using System;
using System.IO;
using System.Linq;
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
    /// The local server as FENROBEX.LocalService starts it (OpenServiceHost, Init, Start) in the development data
    /// folder, on a server database made by the server's own CreateServer. The sources hold placeholders for the
    /// default master-admin password and salt, so the database is given the master-admin password "secret" the way the
    /// server stores a changed one.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public FENROBEXServiceServer Server { get; private set; }
        public readonly Guid ServerGuid = Guid.NewGuid();
        private readonly DataBaseType _type;
        private readonly FENROBEXServerDAL _dal;
        private readonly string _configurationFile;
        private readonly byte[] _configuration;
        private readonly string[] _entries;

        public LocalServer(DataBaseType type)
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            _type = type;
            // The server rewrites the data folder's FENROBEXLocal.config (its version, then the database's type and
            // connection): Dispose puts the file back.
            _configurationFile = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX", "FENROBEXLocal.config");
            _configuration = File.ReadAllBytes(_configurationFile);
            // The server copies its default files into the data folder where they are missing (a stale copy would hide
            // a changed default): Dispose removes what the run added.
            _entries = Directory.GetFileSystemEntries(Path.GetDirectoryName(_configurationFile), "*", SearchOption.AllDirectories);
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

        /// <summary>Stops the server and starts a new one on the same data folder, as FENROBEX.LocalService stops and
        /// starts it.</summary>
        public void Restart()
        {
            Server.Stop();
            Server.CloseServiceHost();
            Server = new FENROBEXServiceServer(true, "Europe", "en-US");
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

        /// <summary>The master admin's session.</summary>
        public Guid LogIn()
        {
            var login = (OperationResponseRecord)((FENROBEXResponse)PQZxmlReader.ReadMessage(Server.RequestXML(LogInRequest()))).GetRecord(0);
            return Guid.Parse(login.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID));
        }

        /// <summary>
        /// Adds a G4 meter named <paramref name="name"/> on 127.0.0.1:<paramref name="port"/> (the default unit type G4_Fix) with
        /// the settings FENROBEX.Client.SetupModule's add-component wizard sends: the unit type's mandatory groups and
        /// their settings as the server gives them, the meter's port and password. Returns the component's id.
        /// </summary>
        public Guid AddG4Meter(Guid session, string name, int port)
        {
            var unit = new ConfigurationParameterAndValueContainer();
            unit.AddParamWithValue(StandardConfigurationEnum.UnitIndicator, "G4_Fix");
            var settings = new ConfigurationParameterAndValueContainer();
            settings.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, (byte)ComponentType.Physical);
            settings.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_TYPE, "G4_Fix");
            settings.AddParamWithValue(StandardConfigurationEnum.STD_NAME, name);
            foreach (string group in Send(session, OperationType.GetUnitMandatoryOnCreationGroups, unit).GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_UNIT_GROUPS))
            {
                var request = new ConfigurationParameterAndValueContainer(unit);
                request.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_GROUP, group);
                settings.AddRange(Send(session, OperationType.GetUnitMandatoryOnConfigurationConfigurationsByGroup, request));
            }
            settings.AddParamWithValue(StandardConfigurationEnum.J_PORT, port.ToString());
            settings.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, "secret");
            settings.AddParamWithValue(StandardConfigurationEnum.UnitTypeExtensions, string.Empty);
            settings.AddParamWithValue(StandardConfigurationEnum.RunningStandard, new ListValuesContainer<string>());
            return Guid.Parse(Send(session, OperationType.AddComponent, settings).GetConfigurationValue<string>(StandardConfigurationEnum.Information));
        }

        /// <summary>An operation in the session: its answer, which must be OK.</summary>
        public ConfigurationParameterAndValueContainer Send(Guid session, OperationType operation, ConfigurationParameterAndValueContainer configuration)
        {
            var request = new FENROBEXRequest(Guid.NewGuid(), session);
            request.AddRecord(new OperationRequestRecord(null, operation, configuration));
            var response = (OperationResponseRecord)((FENROBEXResponse)PQZxmlReader.ReadMessage(Server.RequestXML(PQZxmlWriter.WriteMessage(request, true)))).GetRecord(0);
            if (response.Status != PQZStatus.OK)
                throw new InvalidOperationException(operation + " answered " + response.Status);
            return response.OperationConfigurationResult;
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
                // and the manager forgets the server, as RemoveServer does, so a later test can create one.
                typeof(SolsaVelsManager).GetField("_serverDAL", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(SolsaVelsManager.Instance, null);
                Directory.Delete(Path.Combine(SolsaVelsManager.Instance.ServersBaseDirectory, "Server_" + _dal.ServerGuid.ToString("N")), true);
            }
            File.WriteAllBytes(_configurationFile, _configuration);
            foreach (string added in Directory.GetFileSystemEntries(Path.GetDirectoryName(_configurationFile), "*", SearchOption.AllDirectories).Except(_entries).OrderByDescending(e => e.Length))
                if (Directory.Exists(added))
                    Directory.Delete(added, true);
                else
                    File.Delete(added);
        }
    }
}
