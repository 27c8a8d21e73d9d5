using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.CoreModule.Services;
using FENROBEX.Client.CoreModule.Services.DataService;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.LocalService.Tests;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using TelroLor;
using Xunit;

namespace FENROBEX.ClientSetup.Tests
{
    /// <summary>
    /// The client (FENROBEX.Client.CoreModule's DataService) logged in to the started local server as the master admin,
    /// as its log-in page does; the server's answers are kept. Disposing stops the client's refreshes as the
    /// application's exit does.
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

        /// <param name="before">What is done on the server before the log-in.</param>
        public LoggedInClient(Action<LocalServer> before = null)
        {
            before?.Invoke(Local);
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
    /// Requests of the core (FENROBEX.Client.CoreModule) and schedule (FENROBEX.Client.ScheduleModule) modules, built by
    /// their services and answered by the server's routes; a request on no route at all gets no answer (the server
    /// throws).
    /// </summary>
    public class ClientRequestsTests
    {
        [Fact]
        public async Task DiagramListsAndTheLicenceNoticeAreAnsweredByTheServersRoutes()
        {
            using var client = new LoggedInClient();
            var configuration = new ConfigurationService(client.Events, client.Communication, client.Logger, client.Data, null);
            var licence = new LicenseService(client.Data, client.Events, client.Communication, client.Logger);

            var diagrams = await configuration.GetElectricalDiagramsAsync(client.Server.GetServerCompositeKey());
            var imageMaps = await configuration.GetImagelDiagramsAsync(client.Server.GetServerCompositeKey());
            await licence.UpdateServerLicenceInService();

            // The local server's licence holds no electrical module: both list handlers refuse (the check stays in force).
            Assert.Equal(PQZStatus.ElectricDiagramNotAllowed, diagrams.ResponseStatus);
            Assert.Equal(PQZStatus.ElectricDiagramNotAllowed, imageMaps.ResponseStatus);
            Assert.Equal(PQZStatus.OK, ((OperationResponseRecord)client.AnswersTo(OperationType.SyncLicense).Single()).Status);
        }

        [Fact]
        public async Task AComponentAddedWithItsUnitTypesMandatoryGroupsIsRecalculatedAfterItsOldRecalculationIsCleared()
        {
            using var client = new LoggedInClient();
            var configuration = new ConfigurationService(client.Events, client.Communication, client.Logger, client.Data, null);
            var server = client.Server.GetServerCompositeKey();
            Dictionary<string, ConfigurationParameterAndValueContainer> groups = null;
            PQZStatus? status = null;

            // The add-component wizard's groups of the default unit type and their settings, as
            // FENROBEX.Client.CoreModule reads them.
            configuration.GetUnitMandatoryConfigurationOnCreationComponentAsync(server, "G4_Fix", (found, answer) => { groups = found; status = answer; });
            Assert.Equal(PQZStatus.OK, status);
            Assert.True(groups["DataAcquisitionAndProcessing"].TryGetConfigurationValue(new CustomConfiguration("GATEWAY_CODE", FENROBEXType.STRING), out string gateway));
            Assert.Equal("Json_G4", gateway);
            // A G4 meter added with them as the wizard sends them (the meter itself need not answer).
            var settings = new ConfigurationParameterAndValueContainer();
            settings.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, (byte)ComponentType.Physical);
            settings.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_TYPE, "G4_Fix");
            foreach (var group in groups.Values)
                settings.AddRange(group);
            settings.AddParamWithValue(StandardConfigurationEnum.UnitTypeExtensions, string.Empty);
            settings.AddParamWithValue(StandardConfigurationEnum.RunningStandard, new ListValuesContainer<string>());
            var added = await configuration.AddComponentAsync(server, settings);
            var recalculation = new PQComponentConfigurations
            {
                ServerKey = server,
                Components = new[] { Guid.Parse(added.Response.GetConfigurationValue<string>(StandardConfigurationEnum.Information)) },
                RecalulateEvents = true,
                ClearOLdRecordsOnRecalc = true,
                RecalcTimeRange = new PQZDateTimeRange(PQZDateTime.UtcNowTelroLor.AddDays(-1), PQZDateTime.UtcNowTelroLor),
            };
            recalculation.EventsToRecalc.Add(1);
            MeasurementParameterBase voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");
            recalculation.AddParameterForRecalc(FetchingMethodEnum.Custom, voltage);

            var rejected = await configuration.UpdateComponentPQConfigurations(recalculation);

            Assert.Equal(PQZStatus.OK, ((OperationResponseRecord)client.AnswersTo(OperationType.ClearRecalculateData).Single()).Status);
            Assert.Equal(PQZStatus.OK, ((OperationResponseRecord)client.AnswersTo(OperationType.RECALCULATE_DATA).Single()).Status);
            // The server writes the recalculation in the background: the parameters of its first group (2) at resolution 1,
            // as the history calculation reads them from the component database.
            Assert.True(SolsaVelsManager.Instance.TryGetLocalComponent(recalculation.Components.Single(), out FENROBEXLocalComponent component));
            string parameters = null;
            for (int i = 0; i < 100 && parameters == null; i++, Thread.Sleep(100))
                parameters = component.GetConfiguratioForRecalcGroup(2, 1, CalcEnum.InCalc);
            Assert.Equal(voltage.BuidCodeFromParameter(), parameters);
            // The service read both answers: it reports no rejected setting and, the recalculation read, enables the history.
            Assert.Equal(PQZStatus.OK, rejected.ResponseStatus);
            Assert.Empty(rejected.Response);
            Assert.Contains(client.Answers, a => a.Item1.GetRecord(0) is SetInstantConfigurationRecord);
        }

        [Fact]
        public void TheLogInListsTheServersMetersAndTheValueFilterListsOneByItsName()
        {
            Guid[] meters = null;
            using var client = new LoggedInClient(local => meters = new[] { local.AddG4Meter(local.LogIn(), "Feeder 1", 80), local.AddG4Meter(local.LogIn(), "Feeder 2", 80) });
            // The components the log-in asked the server for.
            Assert.Equal(meters.OrderBy(m => m), client.Server.GetDirectComponentsIDs().OrderBy(m => m));
            // Their names, from the refresh list the log-in asks (FENROBEX.Data's GetComponentRefreshConfigurations).
            Assert.Equal(new[] { "Feeder 1", "Feeder 2" }, meters.Select(m => client.Server.GetDirectComponent(m).GetVirtualName()));

            var name = new ConfigurationParameterAndValueContainer();
            name.AddParamWithValue(StandardConfigurationEnum.STD_NAME, "Feeder 2");
            var request = new FENROBEXRequest(Guid.NewGuid(), client.Server.SessionID);
            request.AddRecord(new ObjectsRequestRecord(client.Server.ID, ObjectType.AllComponents, ObjectFilterType.ConfigurationAndValue, name, new List<ConfigurationParameterBase> { name.First().ConfigurationParameter }));
            var filtered = (ObjectsResponseRecord)client.Communication.Request(request, client.Server.URL).Response.GetRecord(0);
            Assert.Equal(PQZStatus.OK, filtered.Status);
            Assert.Equal("Feeder 2", filtered.ObjectsAndConfigurations[meters[1]].GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME));
            Assert.Single(filtered.ObjectsAndConfigurations);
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
