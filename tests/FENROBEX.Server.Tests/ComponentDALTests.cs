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
    }
}
