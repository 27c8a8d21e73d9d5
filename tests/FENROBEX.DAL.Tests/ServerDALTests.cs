using System;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.DAL.Database;
using FENROBEX.Server.DAL.DalComponents.Shared;
using Xunit;

namespace FENROBEX.DAL.Tests
{
    /// <summary>
    /// The SQL Server DAL of the server (FENROBEX.Server.DAL over FENROBEX.DAL's DbDAL): the rules it
    /// applies before any SQL Server is reached.
    /// </summary>
    public class ServerDALTests
    {
        private const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=FENROBEX;Integrated Security=True";

        /// <summary>Reaches the agent factory that DbDAL keeps for its own components.</summary>
        private class ServerDAL : SqlServerDAL
        {
            public ServerDAL(string ConnectionString) : base(ConnectionString) { }

            public string AgentConnectionString(bool Pooling, TimeSpan Timeout)
            {
                using (DataAgent agent = InternalNewDataAgent(ConnectionString, Pooling, Timeout))
                {
                    return agent.ConnectionString;
                }
            }
        }

        [Fact]
        public void WithoutConnectionStringTheDatabaseIsReportedBadAndNoAgentIsMade()
        {
            using (SqlServerDAL dal = new SqlServerDAL(null))
            {
                Assert.False(dal.CheckDatabaseConnection());
                Assert.Equal(DatabaseStatus.BadConnectionString, dal.LastDatabaseStatus);
                Assert.Throws<FENROBEX.DAL.Database.DbDAL.CannotRetrieveDataAgentException>(() => dal.GetNewDataAgent(""));
            }
        }

        [Fact]
        public void UnpooledAgentsGetPoolingOffAndTheTimeoutInWholeSeconds()
        {
            using (ServerDAL dal = new ServerDAL(ConnectionString))
            {
                string unpooled = dal.AgentConnectionString(false, TimeSpan.FromSeconds(90.7));
                Assert.Contains("Pooling=False", unpooled);
                Assert.Contains("Connect Timeout=90", unpooled);
                Assert.Equal(ConnectionString, dal.AgentConnectionString(true, TimeSpan.FromSeconds(90.7)));
            }
        }

        [Fact]
        public void ComponentRowsRejectMissingNamesAndUnstoredStatusesBeforeTheDatabase()
        {
            using (SqlServerDAL dal = new SqlServerDAL(ConnectionString))
            {
                Assert.Throws<NullReferenceException>(() => dal.Components.InsertComponent("", @"C:\Components", DataSourceType.SqlServer, SolsaVelType.PNode, ConnectionString));
                Assert.Throws<ArgumentException>(() => dal.Components.UpdateComponentStatus("Node1", SolsaVelStatus.Moving));
            }
        }

        [Fact]
        public void StrongPasswordsNeedEightCharacters()
        {
            Assert.False(Security.CheckPasswordSecure("seven77"));
            Assert.True(Security.CheckPasswordSecure("eight888"));
        }
    }
}
