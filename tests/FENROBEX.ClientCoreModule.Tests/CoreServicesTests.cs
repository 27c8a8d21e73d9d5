using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.CoreModule.Services;
using FENROBEX.Client.CoreModule.Services.DataService;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Xunit;

namespace FENROBEX.ClientCoreModule.Tests
{
    /// <summary>
    /// The core module's services as the client joins them: requests go to the server through ICommunicationService
    /// (FENROBEX.Client.Communication in the client), the servers come from IDataService.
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

        private static Task<FENROBEXResultStatusPair<FENROBEXResponse>> Reply(FENROBEXRecordBase record)
        {
            var response = new FENROBEXResponse();
            response.AddRecord(record);
            return Task.FromResult(new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK));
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

        [Fact]
        public async Task DeviceConfigurationOfAServerBehindARootServerIsAskedInTheRootSession()
        {
            // Only the root server holds a session; a server below it is reached through the root server.
            Server root = LoggedInServer();
            root.SessionID = Guid.NewGuid();
            Server child = new Server(Guid.NewGuid(), "net.tcp://127.0.0.1:8002/FENROBEX", default(Credentials), root, ConnectionState.LoggedIn);
            Guid device = Guid.NewGuid();
            var communication = new Recorded<ICommunicationService>((name, args) =>
                ((FENROBEXRequest)args[0]).SessionID == root.SessionID
                    ? Reply(new OperationResponseRecord(device, OperationType.GET_INSTANT_CONFIGURATION, PQZStatus.OK, Values(StandardConfigurationEnum.SerialNumber, "G3-0001")))
                    : Reply(new ErrorRecord(device, PQZStatus.MediatorIsUnknownSession)));
            var service = new ConfigurationService(null, communication.Object, null, Servers(child).Object, null);

            var result = await service.GetG3DeviceConfiguration(new ComponentDataSourceConfiguration(child.GetServerCompositeKey(), new[] { device }));

            Assert.Equal(PQZStatus.OK, result.ResponseStatus);
            Assert.Single(result.Response);
            Assert.Equal(URL, communication.Calls.Single().Item2[1]);
        }

        [Fact]
        public async Task MeasurementSettingsOfAServerBehindARootServerAreSentInTheRootSession()
        {
            Server root = LoggedInServer();
            root.SessionID = Guid.NewGuid();
            Server child = new Server(Guid.NewGuid(), "net.tcp://127.0.0.1:8002/FENROBEX", default(Credentials), root, ConnectionState.LoggedIn);
            var communication = new Recorded<ICommunicationService>((name, args) => Reply(new OperationResponseRecord(null, OperationType.RAID_ChangeMeasurementSettings, PQZStatus.OK, null)));
            var service = new ConfigurationService(null, communication.Object, null, Servers(child).Object, null);
            var configurations = new PQComponentConfigurations { ServerKey = child.GetServerCompositeKey(), Components = new[] { Guid.NewGuid() } };
            // The PQ settings page fills it with the changed measurement parameters.
            typeof(PQComponentConfigurations).GetProperty(nameof(PQComponentConfigurations.ChangedMeasurmentParametersXml)).SetValue(configurations, "<Parameters />");

            await service.UpdateComponentPQConfigurations(configurations);

            var request = (FENROBEXRequest)communication.Calls.Single().Item2[0];
            Assert.Equal(OperationType.RAID_ChangeMeasurementSettings, ((OperationRequestRecord)request.GetRecord(0)).OperationType);
            Assert.Equal(root.SessionID, request.SessionID);
            Assert.Equal(URL, communication.Calls.Single().Item2[1]);
        }

        [Fact]
        public async Task ServerThatTakesItsNewAddressButRefusesItsNewNameIsReachedAtTheNewAddress()
        {
            Server server = LoggedInServer();
            server.HostName = "127.0.0.1";
            var change = new ServerCommunicationChangedConfiguration
            {
                ServerKey = server.GetServerCompositeKey(), Group = ServerConfigurationGroup.ServerCommunication, ConnectionChanged = true,
                UpdatedValues = Values(StandardConfigurationEnum.NameOfServer, "Substation A"),
                OldConfigurations = Values(StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, false),
            };
            change.UpdatedValues.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, true);
            change.UpdatedValues.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, 8443);
            // The server switches to HTTPS but refuses the name.
            var answer = Values(StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS, true);
            answer.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_HTTPS_PORT, 8443);
            answer.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NameOfServer), PQZStatus.Failed));
            var communication = new Recorded<ICommunicationService>((name, args) => Reply(new InstantConfigurationRecord(server.ID, answer)));
            var data = new Recorded<IDataService>((name, args) =>
                name == "GetServer" ? server : name == "UpdateServerURL" ? Task.FromResult(PQZStatus.OK) : (object)null);
            var service = new ConfigurationService(null, communication.Object, null, data.Object, null);

            var result = await service.UpdateServerConfigurationAsync(change);

            Assert.Equal(PQZStatus.OK, result.ResponseStatus);
            Assert.True(result.Response.Contains(StandardConfigurationEnum.NameOfServer));
            Assert.Equal("https://127.0.0.1:8443/FENROBEX5", data.Calls.Single(c => c.Item1 == "UpdateServerURL").Item2[1]);
        }

        [Fact]
        public async Task ServerFromTheConfigurationFileThatIsOfflineIsAddedAndAnnounced()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), saved = FENROBEXClientGlobals.FENROBEXClientConfigFilePath;
            var events = new EventAggregator();
            var communication = new Recorded<ICommunicationService>((name, args) => name == "IdentifyRequestAsync"
                ? Task.FromResult(FENROBEXResultStatusPair<IdentifyResponseObject>.GetErrorResult(PQZStatus.FAILED_TO_CONNECT)) : null);
            var data = new DataService(events, communication.Object, new Recorded<ILoggerFacade>((name, args) => null).Object);
            var announced = new List<BaseDataUpdatedEventArgs>();
            events.GetEvent<ServerDataUpdatedEvent>().Subscribe(announced.Add);
            FENROBEXClientGlobals.FENROBEXClientConfigFilePath = file;
            try
            {
                var added = await data.AddRootServer(new ServerSettings(Guid.NewGuid(), URL, default(Credentials)), CancellationToken.None, true);

                Assert.Equal(PQZStatus.SERVER_OFFLINE, added.ResponseStatus);
                Assert.Equal(ConnectionState.ServerNotFound, data.GetAllRootServers().Single().ConnectionState);
                Assert.Single(announced);
            }
            finally
            {
                events.GetEvent<ApplicationExitEvent>().Publish(null);
                FENROBEXClientGlobals.FENROBEXClientConfigFilePath = saved;
                File.Delete(file);
            }
        }

        [Fact]
        public async Task ImageWhoseDownloadBreaksAfterTheFirstChunkIsNotGivenAsWhole()
        {
            // A 6 byte image comes in chunks; the connection is lost after the first 3 bytes.
            Server server = LoggedInServer();
            var chunk = Values(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, new ListValuesContainer<byte> { 1, 2, 3 });
            chunk.AddParamWithValue(StandardConfigurationEnum.LENGTH, 6L);
            int calls = 0;
            var communication = new Recorded<ICommunicationService>((name, args) => ++calls == 1
                ? Reply(new OperationResponseRecord(null, OperationType.DownloadLineDiagram, PQZStatus.OK, chunk))
                : Task.FromException<FENROBEXResultStatusPair<FENROBEXResponse>>(new TimeoutException("connection lost")));
            var service = new ConfigurationService(null, communication.Object, null, Servers(server).Object, null);

            var image = await service.GetImageChunkAndAppendToMemory(server.GetServerCompositeKey(), Guid.NewGuid(), true);

            Assert.Equal(2, communication.Calls.Count);
            Assert.NotEqual(PQZStatus.OK, image.ResponseStatus);
            Assert.Null(image.Response);
        }

        [Fact]
        public async Task EventAttachmentDownloadEndsWhenTheServerRefusesAChunk()
        {
            Server server = LoggedInServer();
            var settings = new DownloadFileFromEventSettings(URL, Guid.NewGuid(), 7, "event7.cfg") { Stream = new MemoryStream() };
            var reported = new List<Tuple<DownloadFileFromEventState, PQZStatus>>();
            settings.Callback = (state, status, progress) => reported.Add(Tuple.Create(state, status));
            var communication = new Recorded<ICommunicationService>((name, args) =>
            {
                if (((OperationRequestRecord)((FENROBEXRequest)args[0]).GetRecord(0)).OperationType == OperationType.GetFileSizeFromEvent)
                    return Reply(new OperationResponseRecord(settings.CompID, OperationType.GetFileSizeFromEvent, PQZStatus.OK, Values(StandardConfigurationEnum.FILE_FRAGMENT_SIZE, 6L)));
                // Ends a download that would ask for the refused chunk again and again.
                if (reported.Count > 3)
                    settings.CancellationTokenSource.Cancel();
                return Reply(new ErrorRecord(settings.CompID, PQZStatus.RecordNotFound));
            });
            var download = new DownloadService(null, communication.Object, null, new Recorded<IDataService>((name, args) => server).Object);

            await download.DownloadFileFromEvent(settings);

            Assert.Equal(2, communication.Calls.Count);
            Assert.Equal(new[] { Tuple.Create(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound) }, reported);
        }

        [Fact]
        public async Task EventAttachmentWhoseSizeTheServerRefusesIsReportedAsNotFound()
        {
            Server server = LoggedInServer();
            var settings = new DownloadFileFromEventSettings(URL, Guid.NewGuid(), 7, "event7.cfg") { Stream = new MemoryStream() };
            var reported = new List<Tuple<DownloadFileFromEventState, PQZStatus>>();
            settings.Callback = (state, status, progress) => reported.Add(Tuple.Create(state, status));
            var communication = new Recorded<ICommunicationService>((name, args) => Reply(new ErrorRecord(settings.CompID, PQZStatus.RecordNotFound)));
            var logger = new Recorded<ILoggerFacade>((name, args) => null).Object;
            var download = new DownloadService(null, communication.Object, logger, new Recorded<IDataService>((name, args) => server).Object);

            await download.DownloadFileFromEvent(settings);

            Assert.Equal(new[] { Tuple.Create(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound) }, reported);
        }

        [Fact]
        public void PQNZFilesListedBeforeTheirPQZFilesAreAValidUpload()
        {
            var upload = new UploadService(new EventAggregator(), null, null, Servers().Object);
            try
            {
                var files = upload.ValidateFilesAndFolders(new[] { "feeder1.pqnz", "feeder1.pqz" }, false, UploadMethodType.FTPGet);

                Assert.Equal(PQZStatus.OK, files.Status);
            }
            finally
            {
                upload.Stop();
            }
        }
    }
}
