using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Client.CoreModule.Services;
using FENROBEX.Client.CoreModule.Services.DataService;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Service;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.ClientSetup.Tests;
using FENROBEX.LocalService.Tests;
using Xunit;

namespace FENROBEX.ClientSystem.Tests
{
    /// <summary>
    /// The billing save as the save dialog (SaveConfigurationViewModel.SaveTouConfiguration) sends it: each changed calendar
    /// through SystemService.SaveOrUpdateTOUConfiguration and the core module's configuration service
    /// (FENROBEX.Client.CoreModule), the PQZ XML request handed to the local server's RequestXML (the named pipe's
    /// method).
    /// </summary>
    public class SystemServiceTests
    {
        private static FENROBEXServiceServer Server;
        private static readonly List<FENROBEXRequest> Sent = new List<FENROBEXRequest>();

        /// <summary>FENROBEX.Client.Communication's ICommunicationService in the client, handing each request to the
        /// local server.</summary>
        private static ICommunicationService InProcess()
        {
            return new Answering<ICommunicationService>((name, args) =>
            {
                var request = (FENROBEXRequest)args[0];
                Sent.Add(request);
                var response = (FENROBEXResponse)PQZxmlReader.ReadMessage(Server.RequestXML(PQZxmlWriter.WriteMessage(request, true)));
                return Task.FromResult(new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK));
            }).Object;
        }

        [Fact]
        public async Task ASeasonSavedInTheBillingGroupReachesTheServersTOUHandler()
        {
            using var local = new LocalServer(DataBaseType.SQLite);
            Server = local.Server;
            var logger = new Answering<ILoggerFacade>((name, args) => null).Object;
            var communication = InProcess();
            var dataService = new DataService(new EventAggregator(), communication, logger);
            dataService.Init();
            var server = dataService.GetLocalServer();
            server.ID = FENROBEXGlobalConfigurations.Instance.ServerGuid;
            // The session the server gives its own add-ins stands in for a log-in.
            server.SessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
            var configuration = new ConfigurationService(new EventAggregator(), communication, logger, dataService, null);
            var system = new SystemService(communication, dataService, configuration, new SecurityService(new EventAggregator(), communication, dataService, logger));

            var billing = TOUTests.Billing(out TOUMainViewModel tou, server.GetServerCompositeKey());
            TOUTests.AddSeason(tou, "Summer", 6, 9);
            var changed = billing.GetUpdatedValues();
            var calendars = (Dictionary<Guid, Tuple<string, string>>)changed.GetType().GetProperty("TouXmlConfigurations").GetValue(changed);
            var calendar = calendars.Single();

            PQZStatus status = await system.SaveOrUpdateTOUConfiguration(server.GetServerCompositeKey(), calendar.Key, calendar.Value.Item1, calendar.Value.Item2);

            // The local server has no energy-module licence: its TOU handler (the only one giving this answer) refuses
            // before storing anything.
            Assert.Equal(PQZStatus.PQZERR_Commands_LicenseNotSupportControl, status);
            var record = (OperationRequestRecord)Sent.Last().GetRecord(0);
            Assert.Equal(OperationType.AddTOUConfig, record.OperationType);
            Assert.Equal(server.ID, record.ObjectID);
            var sentCalendar = new TOUXmlRead(record.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TOU_FILE_SERVER_PATH)).ReadData().Data;
            Assert.Equal("Summer", sentCalendar.Seasons.Single().Name);
            Assert.Equal(calendar.Key.ToString(), record.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.COMPTROLLER));
            Assert.Equal("Tariff A", record.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TOU_FILE_NAME));
        }
    }
}
