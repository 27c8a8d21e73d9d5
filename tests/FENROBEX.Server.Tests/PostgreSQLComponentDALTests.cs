using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Utilities;
using TelroLor;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>A component's PostgreSQL database used through FENROBEXPostgreSQLComponentDAL.</summary>
    public class PostgreSQLComponentDALTests
    {
        [Fact]
        public void StoredEventsGetTheirIdsTakeANoteAndAreAllCounted()
        {
            WithComponentDAL(dal =>
            {
                dal.SetConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GuiLastSavedSystemEventConfig),
                    new FENROBEXValue<string>(Guid.NewGuid().ToString(), FENROBEXType.STRING), out bool changed);
                PQZDateTime start = new PQZDateTime(2024, 3, 1, 12, 0, 0);
                List<long> ids = Enumerable.Range(0, 3).Select(i => dal.InsertEvent(new SystemEvent(Guid.NewGuid(),
                    EventClass.LOCAL_COMPLIANCE_PARSING_PROBLEM_27105, new PQZDateTime(start.TicksTelroLor + i), attachments: null), true)).ToList();
                Assert.Equal(new long[] { 1, 2, 3 }, ids);

                dal.UpdateEvent(ids[0], EventStatusEnum.Open, "operator", "checked", "report.pdf");

                uint count;
                List<SystemEvent> read = dal.GetSystemEvents(start.TicksTelroLor, start.TicksTelroLor + 2, new FiltersGroupContainer(), 2, LimitTypeEnum.Ascending, out count);
                Assert.Equal(3u, count);
                Assert.Equal("checked", read.Single(e => e.SystemIndex == ids[0]).Note);
            });
        }

        [Fact]
        public void AnEmptyGroupListSelectsNoParameterToRecalculate()
        {
            WithComponentDAL(dal => Assert.Empty(dal.GetParametersForRecalcRes1(new Dictionary<uint, ChannelTypeEnum>(), new List<uint>(),
                new Dictionary<uint, TopologyEnum> { { 1, TopologyEnum.ThreePhaseWYE } }, new Dictionary<uint, uint>(), new List<Group>(), new List<CalculationBase>())));
        }

        [Fact]
        public void AStoredLogRecordIsReadBackWithItsOwnTime()
        {
            WithComponentDAL(dal =>
            {
                long logTime = new PQZDateTime(2024, 3, 1, 12, 0, 0).TicksTelroLor;
                dal.InsertLogEventRecord(new LogEventRecord(LogEventLevelEnum.Error, "disk full", KeywordTagEnum.FTPFetcher) { LogEventRecordTime = logTime });

                Assert.Equal(logTime, dal.GetLogEventRecords(null, LogEventLevelEnum.Debug, logTime, logTime, 10).Single().LogEventRecordTime);
            });
        }

        private static void WithComponentDAL(Action<FENROBEXPostgreSQLComponentDAL> use)
        {
            string name = "component_" + Guid.NewGuid().ToString("N");
            string connection = FENROBEXDataBaseManager.BuildConnectionString(name, "127.0.0.1", DataBaseType.PostgreSQL, "fenrobex", "fenrobex");
            new PostgreSQLDatabaseUtilities().CreateComponentDB(connection, new Version(5, 0, 0, 0));
            try
            {
                FENROBEXPostgreSQLComponentDAL dal = new FENROBEXPostgreSQLComponentDAL(connection);
                dal.Init(ComponentType.Physical, false);
                use(dal);
            }
            finally
            {
                using (DataAgent master = new PostgreSQLDataAgent(connection).GetMasterDataAgent())
                    master.ExecuteNonQueryWithoutTransaction(new ScriptQuery("DROP DATABASE " + name + " WITH (FORCE)"));
            }
        }
    }
}
