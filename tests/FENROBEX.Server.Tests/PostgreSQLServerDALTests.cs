using System;
using System.Collections.Generic;
using System.Threading;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Utilities;
using TelroLor;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>
    /// The server's PostgreSQL database: created from the embedded creation scripts on the local cluster (role and
    /// password fenrobex, which .ci/run creates), then written and read by FENROBEXPostgreSQLServerDAL.
    /// </summary>
    public class PostgreSQLServerDALTests
    {
        [Fact]
        public void TheServerDatabaseIsCreatedAndKeepsASystemEvent()
        {
            string name = "server_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            try
            {
                Guid serverGuid = Guid.NewGuid();
                FENROBEXPostgreSQLServerDAL dal = new FENROBEXPostgreSQLServerDAL(connection, serverGuid);
                PQZDateTime start = new PQZDateTime(2024, 3, 1, 12, 0, 0);
                long id = dal.InsertEvent(new SystemEvent(serverGuid, EventClass.LOCAL_COMPLIANCE_PARSING_PROBLEM_27105, start,
                    new List<string> { "EN50160.xml", "bad element" }, 120, "", "PQServer", "checked", ""), true);
                uint count;
                List<SystemEvent> read = dal.GetSystemEvents(start.TicksTelroLor - 1, start.TicksTelroLor + 1, new FiltersGroupContainer(), 10, LimitTypeEnum.After, out count);

                SystemEvent stored = Assert.Single(read);
                Assert.Equal(id, stored.SystemIndex);
                Assert.Equal(EventClass.LOCAL_COMPLIANCE_PARSING_PROBLEM_27105, stored.Class);
                Assert.Equal(start, stored.StartTime);
                Assert.Equal(120, stored.Severity);
                Assert.Equal("checked", stored.Note);
                Assert.Empty(dal.GetSystemEvents(start.TicksTelroLor + 1, start.TicksTelroLor + 2, new FiltersGroupContainer(), 10, LimitTypeEnum.After, out count));
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }

        [Fact]
        public void EventsReportEveryMatchingEventOnceBeyondTheLimit()
        {
            string name = "server_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            try
            {
                Guid serverGuid = Guid.NewGuid();
                FENROBEXPostgreSQLServerDAL dal = new FENROBEXPostgreSQLServerDAL(connection, serverGuid);
                PQZDateTime start = new PQZDateTime(2024, 3, 1, 12, 0, 0);
                for (int i = 0; i < 3; i++)
                    dal.InsertEvent(new SystemEvent(serverGuid, EventClass.LOCAL_COMPLIANCE_PARSING_PROBLEM_27105, start,
                        new List<string> { "EN50160.xml", "bad element" }, 120, "", "PQServer", "checked", ""), true);
                uint count;
                EventsContainer read = dal.GetEvents(start.TicksTelroLor - 1, start.TicksTelroLor + 1, new FiltersGroupContainer(), 2,
                    new Dictionary<uint, string>(), LimitTypeEnum.AscFirst, out count);

                Assert.Equal(2, read.Count);
                Assert.Equal(3u, count);
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }

        [Fact]
        public void RemovingATaskRemovesAllItsResultsAndTheirAttachments()
        {
            string name = "server_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            try
            {
                Guid taskID = Guid.NewGuid();
                using (var agent = new PostgreSQLDataAgent(connection))
                {
                    ScriptQuery results = new ScriptQuery("INSERT INTO Tasks_Results (ResultID, TaskID) VALUES (1, @taskID), (2, @taskID)");
                    results.AddParameter("taskID", taskID.ToString());
                    agent.ExecuteNonQuery(results);
                    agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Tasks_Results_Attach (ResultID, AttachFullName) VALUES (1, 'first.pdf'), (2, 'second.pdf')"));
                }

                new FENROBEXPostgreSQLServerDAL(connection, Guid.NewGuid()).RemoveTask(taskID);

                using (var agent = new PostgreSQLDataAgent(connection))
                {
                    agent.OpenConnection();
                    using (var reader = agent.ExecuteReader(new SelectQuery("SELECT (SELECT COUNT(*) FROM Tasks_Results) + (SELECT COUNT(*) FROM Tasks_Results_Attach)")))
                        Assert.Equal(0L, reader.Read() ? reader.GetInt64(0) : -1);
                }
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }

        [Fact]
        public void ALogRecordIsReadBackWithItsStoredTime()
        {
            string name = "server_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            try
            {
                FENROBEXPostgreSQLServerDAL dal = new FENROBEXPostgreSQLServerDAL(connection, Guid.NewGuid());
                LogEventRecord written = new LogEventRecord(LogEventLevelEnum.Warning, "disk nearly full", KeywordTagEnum.Downloading);
                dal.InsertLogEventRecord(written);
                Thread.Sleep(50);

                LogEventRecord read = Assert.Single(dal.GetLogEventRecords("system", LogEventLevelEnum.Debug, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor, 10));
                Assert.Equal("disk nearly full", read.Message);
                Assert.Equal(written.LogEventRecordTime, read.LogEventRecordTime);
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }
    }
}
