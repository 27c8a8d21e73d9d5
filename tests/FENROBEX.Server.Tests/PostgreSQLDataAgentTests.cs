using System;
using System.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The DBFramework's PostgreSQL data agent on an empty database of its own.</summary>
    public class PostgreSQLDataAgentTests
    {
        [Fact]
        public void AWriteAfterAFailedOneOnTheCallersOpenConnectionIsKept()
        {
            WithAgent(agent =>
            {
                agent.OpenConnection();
                agent.BeginTransaction();
                Assert.ThrowsAny<Exception>(() => agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Missing (ID) VALUES (1)")));
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Items (ID, Name) VALUES (1, 'first')"));
                agent.CommitTransaction();
                agent.CloseConnection();
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Items (ID, Name) VALUES (2, 'second')"));

                Assert.Equal(2L, Count(agent));
            });
        }

        [Fact]
        public void ANullParameterOfAReadQueryIsSentAsNull()
        {
            WithAgent(agent =>
            {
                ScriptQuery query = new ScriptQuery("SELECT COUNT(*) FROM Items WHERE Name IS NOT DISTINCT FROM @name");
                query.AddParameter("name", (string)null);
                agent.OpenConnection();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(query))
                    {
                        Assert.True(reader.Read());
                        Assert.Equal(0L, reader.GetInt64(0));
                    }
                }
                finally
                {
                    agent.CloseConnection();
                }
            });
        }

        [Fact]
        public void ANullColumnReadAsANullableNumberIsNull()
        {
            WithAgent(agent =>
            {
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Items (ID, Name, Amount) VALUES (1, 'first', NULL)"));
                agent.OpenConnection();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(new ScriptQuery("SELECT Amount FROM Items")))
                    {
                        Assert.True(reader.Read());
                        Assert.Null(reader.GetValue<int?>(0));
                    }
                }
                finally
                {
                    agent.CloseConnection();
                }
            });
        }

        private static long Count(DataAgent agent)
        {
            agent.OpenConnection();
            try
            {
                using (DbDataReader reader = agent.ExecuteReader(new ScriptQuery("SELECT COUNT(*) FROM Items")))
                {
                    reader.Read();
                    return reader.GetInt64(0);
                }
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        private static void WithAgent(Action<DataAgent> use)
        {
            string name = "agent_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("CREATE DATABASE " + name));
            try
            {
                using (DataAgent agent = new PostgreSQLDataAgent(connection))
                {
                    agent.ExecuteNonQuery(new ScriptQuery("CREATE TABLE Items (ID INTEGER PRIMARY KEY, Name TEXT, Amount INTEGER)"));
                    use(agent);
                }
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }
    }
}
