using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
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
    /// <summary>The server's SQLite database: created from the embedded creation scripts, then written and read by PQSSQLiteServerDAL.</summary>
    public class SQLiteServerDALTests
    {
        [Fact]
        public void TheServerDatabaseIsCreatedAndKeepsASystemEvent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FENROBEXServerDB" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string connection = FENROBEXDataBaseManager.BuildConnectionString("Server", folder, DataBaseType.SQLite);
            new SQLiteDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            Assert.True(File.Exists(Path.Combine(folder, "Server.sqlite")));

            Guid serverGuid = Guid.NewGuid();
            PQSSQLiteServerDAL dal = new PQSSQLiteServerDAL(connection, serverGuid);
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
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RemovingATaskRemovesAllItsResultsAndTheirAttachments()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FENROBEXServerDB" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string connection = FENROBEXDataBaseManager.BuildConnectionString("Server", folder, DataBaseType.SQLite);
            new SQLiteDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            Guid taskID = Guid.NewGuid();
            using (var agent = new SQLiteDataAgent(connection))
            {
                ScriptQuery results = new ScriptQuery("INSERT INTO Tasks_Results (ResultID, TaskID) VALUES (1, @taskID), (2, @taskID)");
                results.AddParameter("taskID", taskID.ToString());
                agent.ExecuteNonQuery(results);
                agent.ExecuteNonQuery(new ScriptQuery("INSERT INTO Tasks_Results_Attach (ResultID, AttachFullName) VALUES (1, 'first.pdf'), (2, 'second.pdf')"));
            }

            new PQSSQLiteServerDAL(connection, Guid.NewGuid()).RemoveTask(taskID);

            using (var agent = new SQLiteDataAgent(connection))
            {
                agent.OpenConnection();
                using (var reader = agent.ExecuteReader(new SelectQuery("SELECT (SELECT COUNT(*) FROM Tasks_Results) + (SELECT COUNT(*) FROM Tasks_Results_Attach)")))
                    Assert.Equal(0L, reader.Read() ? reader.GetInt64(0) : -1);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void APQEventWithoutDeviationIsStoredUnderACommaCulture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FENROBEXServerDB" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string connection = FENROBEXDataBaseManager.BuildConnectionString("Server", folder, DataBaseType.SQLite);
            new SQLiteDatabaseUtilities().CreateServerDB(connection, new Version(5, 0, 0, 0));
            Guid serverGuid = Guid.NewGuid();
            PQSSQLiteServerDAL dal = new PQSSQLiteServerDAL(connection, serverGuid);
            PQZDateTime start = new PQZDateTime(2024, 3, 1, 12, 0, 0);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // One event goes in alone, one in a container: both carry a fractional value and no deviation.
                dal.InsertEvent(new PQEvent(serverGuid, EventClass.EVENT_CLASSIFICATION_DIP, start, start + PQZTimeSpan.FromSeconds(1), PQZTimeSpan.FromSeconds(1),
                    1, new EventPhases(1), 207.5f, 0, 1, float.NaN, new[] { 1 }, new uint[0], new uint[0], ""), true);
                EventsContainer container = new EventsContainer(new List<PQEvent> { new PQEvent(serverGuid, EventClass.EVENT_CLASSIFICATION_DIP, start + PQZTimeSpan.FromSeconds(2),
                    start + PQZTimeSpan.FromSeconds(3), PQZTimeSpan.FromSeconds(1), 1, new EventPhases(1), 198.25f, 0, 1, float.NaN, new[] { 1 }, new uint[0], new uint[0], "") });
                dal.InsertEventContainer(ref container);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            uint count;
            List<PQEvent> read = dal.GetPQEvents(start.TicksTelroLor, (start + PQZTimeSpan.FromSeconds(3)).TicksTelroLor, new FiltersGroupContainer(), 10, new Dictionary<uint, string>(), LimitTypeEnum.After, out count);

            Assert.Equal(new[] { 207.5f, 198.25f }, read.ConvertAll(e => e.Value));
            Assert.All(read, e => Assert.True(float.IsNaN(e.Deviation)));
            Directory.Delete(folder, true);
        }
    }
}
