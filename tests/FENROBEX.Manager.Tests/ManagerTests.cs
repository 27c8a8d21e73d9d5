using System;
using System.IO;
using FENROBEX.DBFramework;
using FENROBEX.Server;
using FENROBEX.Server.Common.SolsaVel;
using Xunit;

namespace FENROBEX.Manager.Tests
{
    /// <summary>
    /// The legacy manager (FENROBEX.Manager) started as its host starts it: Manager.config in the data folder, then the
    /// legacy FENROBEXServer (FENROBEX.Server) it builds from that file, up to the server's SQL Server database (none
    /// runs here).
    /// </summary>
    public class ManagerTests
    {
        // A data folder with a Manager.config written by the manager's own configuration class.
        internal static string DataFolder(Action<FENROBEXManagerConfiguration> set)
        {
            string dir = Path.Combine(Path.GetTempPath(), "FENROBEXManager" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            FENROBEXManagerConfiguration config = new FENROBEXManagerConfiguration(Path.Combine(dir, "Manager.config"));
            set(config);
            config.Save();
            return dir;
        }

        internal static FENROBEXManager Start(string dir)
        {
            FENROBEXManager manager = new FENROBEXManager();
            manager.Init();
            manager.BaseDataDirectory = dir;
            manager.LoadConfig();
            return manager;
        }

        [Fact]
        public void TheManagerStartsTheServerItsSavedConfigNamesAndStopsAtTheServersSqlServerDatabase()
        {
            // As AttachServerToDB saves it: the server's name, its SQL Server database and the data source type.
            string dir = DataFolder(config =>
            {
                config.LocalServerPhysicalName = "ELSSRVR_test";
                config.LocalServerConnectionString = "Data Source=127.0.0.1;Initial Catalog=ELSSRVR_test;User ID=sa;Password=x;Connect Timeout=2";
                config.DataSourceType = DataSourceType.SqlServer;
            });
            FENROBEXManager manager = Start(dir);
            Assert.False(manager.IsDatabaseNeeded);

            manager.InitServer();
            manager.StartServer();
            Assert.Equal("ELSSRVR_test", manager.LocalServerPhysicalName);
            // No SQL Server answers: the server stays at its database check, and the client is told so.
            Assert.False(manager.IsServerRunning);
            Assert.Equal(SolsaVelStatus.DatabaseGeneralError, manager.GetServerDescriptor().Status);
            Directory.Delete(dir, true);
        }
    }
}
