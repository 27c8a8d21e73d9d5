using System;
using System.IO;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Utilities;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>
    /// The server keeps its settings in Conf_Configurations: a value handed over with status OK is stored, and read
    /// back as the newest value (GetLastConfiguration) and in the whole set (GetAllConfiguration), on both engines.
    /// </summary>
    public class ServerConfigurationStoreTests
    {
        [Theory]
        [InlineData(DataBaseType.SQLite)]
        [InlineData(DataBaseType.PostgreSQL)]
        public void AValidSettingIsStoredAndReadBack(DataBaseType engine)
        {
            string name = "server_" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Path.GetTempPath(), name);
            string connection;
            FENROBEXServerDAL dal;
            if (engine == DataBaseType.SQLite)
            {
                Directory.CreateDirectory(folder);
                connection = FENROBEXDataBaseManager.BuildConnectionString("Server", folder, engine);
                new SQLiteDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
                dal = new PQSSQLiteServerDAL(connection, Guid.NewGuid());
            }
            else
            {
                connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", engine, "fenrobex", "fenrobex");
                new PostgreSQLDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
                dal = new FENROBEXPostgreSQLServerDAL(connection, Guid.NewGuid());
            }
            try
            {
                var settings = new ConfigurationParameterAndValueContainer();
                settings.AddParamWithValue(StandardConfigurationEnum.STD_DB_VERSION, "5.0.0.0");
                dal.SetConfigurationAllTogether(settings, 100);

                ConfigurationParameterAndValue version = dal.GetLastConfiguration(new StandardConfiguration(StandardConfigurationEnum.STD_DB_VERSION, FENROBEXType.STRING));
                Assert.Equal(PQZStatus.OK, version.Status);
                Assert.Equal("5.0.0.0", version.ConfigurationValue.ToString());
                Assert.Single(dal.GetAllConfiguration());
            }
            finally
            {
                if (engine == DataBaseType.SQLite)
                    Directory.Delete(folder, true);
                else
                    using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                        master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }
    }
}
