using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Utilities;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>A component database made by its creation scripts, written by its DAL.</summary>
    public class ComponentDALTests
    {
        static PQSSQLiteComponentDAL NewSQLiteDAL()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Comp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string connection = FENROBEXDataBaseManager.BuildConnectionString("Comp", folder, DataBaseType.SQLite);
            new SQLiteDatabaseUtilities().CreateComponentDB(connection);
            var dal = new PQSSQLiteComponentDAL(connection);
            dal.Init(ComponentType.Physical, false);
            return dal;
        }

        [Fact]
        public void RemovingHistoryFromAComponentWithoutHistoryEndsCleanly()
        {
            NewSQLiteDAL().RemoveHistoricalData(0, 60, false);

            string name = "comp_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateComponentDB(connection, new Version(5, 0, 0, 0));
            try
            {
                var dal = new FENROBEXPostgreSQLComponentDAL(connection);
                dal.Init(ComponentType.Physical, false);
                dal.RemoveHistoricalData(0, 60, false);
            }
            finally
            {
                using (var master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }

        [Fact]
        public void MovingOneRecalcGroupLeavesTheOtherGroupsResolution()
        {
            var dal = NewSQLiteDAL();
            dal.InsertNewRecordForCalculation(1, new List<long> { 0 }, new List<long> { 60 }, 1, "first");
            dal.InsertNewRecordForCalculation(1, new List<long> { 0 }, new List<long> { 60 }, 2, "second");

            dal.UpdateRecordGroupAndResolution(1, 5, 1, 251);

            Assert.True(dal.IsExistsInRecalcTable(5, 251));
            Assert.True(dal.IsExistsInRecalcTable(1, 2));
        }

        [Fact]
        public void AnEventWithoutAttachmentsTakesItsFirstOne()
        {
            var dal = NewSQLiteDAL();
            using (var agent = new SQLiteDataAgent(dal.ConnectionString))
            {
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Ev_Events (DeviceID, Class, EventStatus) VALUES (1, 1, 0)"));
                dal.UpdateEventAttachment(1, "report.pdf");
                agent.OpenConnection();
                using (var reader = agent.ExecuteReader(new SelectQuery("SELECT Attachments FROM Ev_Events")))
                    Assert.Equal("report.pdf", reader.Read() ? reader[0] : null);
            }
        }

        [Fact]
        public void TheLatestComplianceOfAMeasuringPointIsRead()
        {
            var dal = NewSQLiteDAL();
            using (var agent = new SQLiteDataAgent(dal.ConnectionString))
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Compliance (ComplianceName, StartTime, EndTime, Source, Feeder, Network, XMLOnlyChapterSummary) VALUES " +
                    "('EN50160', 0, 100, 1, 0, 1, 'first week'), ('EN50160', 100, 200, 1, 0, 1, 'second week'), ('EN50160', 200, 300, 2, 0, 1, 'other point')"));

            Assert.Equal("second week", dal.GetLastComplianceInMsrPoint("EN50160", 1, 0, 1));
        }

        [Fact]
        public void ANewChunkInvalidatesTheStoredChunkItOverlapsPastTheLimit()
        {
            // The new chunk 500..1100 covers half of 0..1000 and a twentieth of 1000..3000, which
            // is read after it: only the first is over the 0.1 limit.
            Action<FENROBEXLocalComponentDAL, Func<DataAgent>> check = (dal, newAgent) =>
            {
                bool calc = false;
                long last = 0;
                foreach (long[] chunk in new[] { new long[] { 0, 1000 }, new long[] { 1000, 3000 }, new long[] { 500, 1100 } })
                    dal.InsertBinaries(chunk[0], chunk[1], "good", 50, new List<uint> { 1 }, new List<byte[]> { new byte[] { 1, 2, 3 } }, true, false, ref calc, ref last);
                var valid = new List<string>();
                using (DataAgent agent = newAgent())
                {
                    agent.OpenConnection();
                    using (var reader = agent.ExecuteReader(new SelectQuery("SELECT StartTime, IsValid FROM Binary_Index ORDER BY StartTime")))
                        while (reader.Read())
                            valid.Add(reader[0] + ":" + Convert.ToBoolean(reader[1]));
                }
                Assert.Equal(new[] { "0:False", "500:True", "1000:True" }, valid);
            };

            var sqlite = NewSQLiteDAL();
            check(sqlite, () => new SQLiteDataAgent(sqlite.ConnectionString));

            string name = "comp_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateComponentDB(connection, new Version(5, 0, 0, 0));
            try
            {
                var dal = new FENROBEXPostgreSQLComponentDAL(connection);
                dal.Init(ComponentType.Physical, false);
                check(dal, () => new PostgreSQLDataAgent(connection));
            }
            finally
            {
                using (var master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }
    }
}
