using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Client.CoreModule.Services;
using FENROBEX.Client.CoreModule.Services.DataService;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.LocalService.Tests;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using TelroLor;
using Xunit;

namespace FENROBEX.ClientSetup.Tests
{
    /// <summary>
    /// The client (025's DataService) logged in to the started local server as the master admin, as its log-in page does; the
    /// server's answers are kept. Disposing stops the client's refreshes as the application's exit does.
    /// </summary>
    internal sealed class LoggedInClient : IDisposable
    {
        public readonly LocalServer Local = new LocalServer(DataBaseType.SQLite);
        public readonly EventAggregator Events = new EventAggregator();
        public readonly ILoggerFacade Logger = new Answering<ILoggerFacade>((name, args) => null).Object;
        public readonly List<Tuple<FENROBEXRequest, FENROBEXResponse>> Answers = new List<Tuple<FENROBEXRequest, FENROBEXResponse>>();
        public readonly ICommunicationService Communication;
        public readonly DataService Data;
        public readonly FENROBEX.Client.Infrastructers.Data.Server Server;

        public LoggedInClient()
        {
            Communication = AddUserTests.InProcess(Local.Server, Answers);
            Data = new DataService(Events, Communication, Logger);
            Data.Init();
            Server = Data.GetLocalServer();
            // The server's own ID, as the client takes it from the server's identify answer when it connects.
            Server.ID = Local.ServerGuid;
            Assert.Equal(PQZStatus.OK, Data.Login(Server.GetServerCompositeKey(), "admin", "secret", false).Result);
        }

        /// <summary>The records the server answered to the records of this operation.</summary>
        public List<FENROBEXRecordBase> AnswersTo(OperationType operation)
        {
            return Answers.SelectMany(a => a.Item1.GetRecords().Select((r, i) => (r as OperationRequestRecord)?.OperationType == operation ? a.Item2.GetRecord(i) : null)).Where(r => r != null).ToList();
        }

        public void Dispose()
        {
            Events.GetEvent<ApplicationExitEvent>().Publish(null);
            Local.Dispose();
        }
    }

    /// <summary>
    /// Requests of the core (025) and schedule (107) modules, built by their services and answered by the server's routes. The
    /// local server holds no component yet (nor a unit type to make one), so a request about a component gets the routed
    /// handler's "component not found"; a request on no route at all gets no answer (the server throws).
    /// </summary>
    public class ClientRequestsTests
    {
        [Fact]
        public async Task DiagramListsMandatoryGroupsAndTheLicenceNoticeAreAnsweredByTheServersRoutes()
        {
            using var client = new LoggedInClient();
            var configuration = new ConfigurationService(client.Events, client.Communication, client.Logger, client.Data, null);
            var licence = new LicenseService(client.Data, client.Events, client.Communication, client.Logger);
            PQZStatus? groups = null;

            var diagrams = await configuration.GetElectricalDiagramsAsync(client.Server.GetServerCompositeKey());
            var imageMaps = await configuration.GetImagelDiagramsAsync(client.Server.GetServerCompositeKey());
            configuration.GetUnitMandatoryConfigurationOnCreationComponentAsync(client.Server.GetServerCompositeKey(), "G5", (found, status) => groups = status);
            await licence.UpdateServerLicenceInService();

            // The local server's licence holds no electrical module: both list handlers refuse (the check stays in force).
            Assert.Equal(PQZStatus.ElectricDiagramNotAllowed, diagrams.ResponseStatus);
            Assert.Equal(PQZStatus.ElectricDiagramNotAllowed, imageMaps.ResponseStatus);
            // The add-component wizard's groups: the handler answers as its unit types allow, and the wizard is called back.
            Assert.IsType<OperationResponseRecord>(client.AnswersTo(OperationType.GetUnitMandatoryOnCreationGroups).Single());
            Assert.NotNull(groups);
            Assert.Equal(PQZStatus.OK, ((OperationResponseRecord)client.AnswersTo(OperationType.SyncLicense).Single()).Status);
        }

        [Fact]
        public async Task ARecalculationAndTheClearingOfTheOldOneReachTheServersRecalculationRoutes()
        {
            using var client = new LoggedInClient();
            var configuration = new ConfigurationService(client.Events, client.Communication, client.Logger, client.Data, null);
            Guid component = Guid.NewGuid();
            var recalculation = new PQComponentConfigurations
            {
                ServerKey = client.Server.GetServerCompositeKey(),
                Components = new[] { component },
                RecalulateEvents = true,
                ClearOLdRecordsOnRecalc = true,
                RecalcTimeRange = new PQZDateTimeRange(PQZDateTime.UtcNowTelroLor.AddDays(-1), PQZDateTime.UtcNowTelroLor),
            };
            recalculation.EventsToRecalc.Add(1);

            await configuration.UpdateComponentPQConfigurations(recalculation);

            Assert.Equal(PQZStatus.ComponentNotFound, ((ErrorRecord)client.AnswersTo(OperationType.ClearRecalculateData).Single()).Status);
            Assert.Equal(PQZStatus.ComponentNotFound, ((ErrorRecord)client.AnswersTo(OperationType.RECALCULATE_DATA).Single()).Status);
        }

        [Fact]
        public async Task TheSchedulesTaskListTakesTheTasksCompliancesFromTheServer()
        {
            using var client = new LoggedInClient();
            var tasks = new TaskService(client.Events, client.Communication, client.Logger, client.Data);

            var list = await tasks.GetTasksOfCurrentServer(client.Server.GetServerCompositeKey(), DateTime.UtcNow.AddDays(-1), DateTime.UtcNow);

            // The task list (the server's reports) and the compliances of its generic reports (none here) are the server's answers.
            Assert.Equal(PQZStatus.OK, list.Status);
            Assert.IsType<OperationResponseRecord>(client.AnswersTo(OperationType.GetWorkOrderCompliances).Single());
        }
    }
}
