using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Client.CoreModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using Xunit;

namespace FENROBEX.ClientCoreModule.Tests
{
    /// <summary>
    /// The core module's services as the client joins them: requests go to the server through ICommunicationService
    /// (102 in the client), the servers come from IDataService.
    /// </summary>
    public class CoreServicesTests
    {
        private const string URL = "net.tcp://127.0.0.1/FENROBEX";

        private static Server LoggedInServer()
        {
            return new Server(Guid.NewGuid(), URL, default(Credentials), null, ConnectionState.LoggedIn);
        }

        private static Recorded<IDataService> Servers(params Server[] servers)
        {
            return new Recorded<IDataService>((name, args) =>
                name == "GetAllRootServers" ? servers : name == "GetServer" ? (object)servers.FirstOrDefault() : null);
        }

        private static ConfigurationParameterAndValueContainer Values<T>(StandardConfigurationEnum parameter, T value)
        {
            var container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(parameter, value);
            return container;
        }

        [Fact]
        public async Task DroppedFilesGoToTheComponentsWhoseConverterReadsThem()
        {
            // Drag and drop of a file: the components that take it are those whose converter code matches, or that
            // have none specified yet.
            Server server = LoggedInServer();
            Guid pqdif = Guid.NewGuid(), comtrade = Guid.NewGuid(), notSpecified = Guid.NewGuid();
            var communication = new Recorded<ICommunicationService>((name, args) =>
            {
                var response = new FENROBEXResponse();
                response.AddRecord(new ObjectsResponseRecord(server.ID, ObjectType.ComponentAndChildren, ObjectFilterType.Components,
                    new Dictionary<Guid, ConfigurationParameterAndValueContainer>
                    {
                        [pqdif] = Values(StandardConfigurationEnum.ConverterCode, "PQDIF"),
                        [comtrade] = Values(StandardConfigurationEnum.ConverterCode, "COMTRADE"),
                        [notSpecified] = Values(StandardConfigurationEnum.ConverterCode, "NOT_SPECIFY"),
                    }));
                return new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK);
            });
            var service = new ConfigurationService(null, communication.Object, null, Servers(server).Object, null);

            var result = await service.GetServersAndComponentsSupportedConfigurationsBaseOnConverterType("PQDIF");

            Assert.Equal(new[] { pqdif, notSpecified }, result[server.GetServerCompositeKey()]);
            var request = (FENROBEXRequest)communication.Calls.Single().Item2[0];
            Assert.Equal(URL, communication.Calls.Single().Item2[1]);
            Assert.IsType<ObjectsRequestRecord>(request.GetRecord(0));
        }

        [Fact]
        public async Task ConverterSearchSkipsServersThatAreNotLoggedInAndFailedReplies()
        {
            Server offline = new Server(Guid.NewGuid(), URL, default(Credentials), null, ConnectionState.DISCONNECTED);
            Server failing = LoggedInServer();
            var communication = new Recorded<ICommunicationService>((name, args) =>
                FENROBEXResultStatusPair<FENROBEXResponse>.GetErrorResult(PQZStatus.FAILED_TO_CONNECT));
            var service = new ConfigurationService(null, communication.Object, null, Servers(offline, failing).Object, null);

            var result = await service.GetServersAndComponentsSupportedConfigurationsBaseOnConverterType("PQDIF");

            Assert.Empty(result);
            Assert.Single(communication.Calls);
        }

        [Fact]
        public async Task GroupsOfComponentsAskEachComponentAndKeepTheGroupCodesTheyReport()
        {
            Server server = LoggedInServer();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid(), noGroup = Guid.NewGuid();
            var communication = new Recorded<ICommunicationService>((name, args) =>
            {
                var response = new FENROBEXResponse();
                response.AddRecord(new OperationResponseRecord(first, OperationType.GetParameters, PQZStatus.OK, Values(StandardConfigurationEnum.GroupCode, "Substation A")));
                response.AddRecord(new OperationResponseRecord(second, OperationType.GetParameters, PQZStatus.OK, Values(StandardConfigurationEnum.GroupCode, "Substation A")));
                response.AddRecord(new OperationResponseRecord(noGroup, OperationType.GetParameters, PQZStatus.OK, new ConfigurationParameterAndValueContainer()));
                return Task.FromResult(new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK));
            });
            var service = new ConfigurationService(null, communication.Object, null, Servers(server).Object, null);

            var groups = await service.GetGroupsOfComponents(server.GetServerCompositeKey(), new[] { first, second, noGroup });

            Assert.Equal(PQZStatus.OK, groups.ResponseStatus);
            Assert.Equal(new[] { "Substation A" }, groups.Response.ToArray());
            var request = (FENROBEXRequest)communication.Calls.Single().Item2[0];
            var asked = request.GetRecords().Cast<OperationRequestRecord>().ToList();
            Assert.Equal(new Guid?[] { first, second, noGroup }, asked.Select(r => r.ObjectID));
            Assert.All(asked, r => Assert.Equal(OperationType.GetParameters, r.OperationType));
        }

        [Fact]
        public void ComponentChecksHoldOnlyForComponentsOfTheServer()
        {
            Server server = LoggedInServer();
            var component = new Component(Guid.NewGuid(), server);
            server.AddDirectComponent(component);
            server.SetUserAuthorizedOperations(Values(StandardConfigurationEnum.P_CONFIG_TRANSACTIONS_CAN_ADD_TAG, true));
            var security = new SecurityService(null, null, Servers(server).Object, null);

            Assert.Equal(SecurityState.Valid, security.Validate(SecurityActions.AddTags, server.ID, URL, new[] { component.ID }));
            Assert.Equal(SecurityState.Uknown, security.Validate(SecurityActions.AddTags, server.ID, URL, new[] { component.ID, Guid.NewGuid() }));
        }

        [Fact]
        public void TheClientReadsItsApplicationTypeAsClient()
        {
            // The shell's bootstrapper chooses the modules it loads and the first one it opens by this type.
            Assert.Equal(FENROBEXApplicationType.Client, FENROBEX.Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType);
        }

        [Fact]
        public void MapLicenceKeyGoesOnlyToTheProviderItNames()
        {
            // The server hands out the licence of a map service; the client sets its key on that provider only.
            var bing = new GMap.NET.MapProviders.BingMapProvider("BingMap");
            var google = new GMap.NET.MapProviders.GoogleMapProvider();
            const string licence = "<License><Map ProviderName=\"Bing\" Key=\"bing-key\" /></License>";

            bing.SetLicense(licence);
            google.SetLicense(licence);

            Assert.Equal("bing-key", bing.ClientKey);
            Assert.True(bing.ForceSessionIdOnTileAccess);
            Assert.Null(google.ApiKey);
        }
    }
}
