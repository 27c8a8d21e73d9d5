using System;
using System.Collections.Generic;
using FENROBEX.Client.CoreModule.Services.DataService;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.SetupModule.ViewModels.Users.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using FENROBEX.Server.Managers.Security;
using FENROBEX.LocalService.Tests;
using System.Threading.Tasks;
using FENROBEX.Server.Service;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Xunit;

// The server's managers are process-wide singletons: the test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENROBEX.ClientSetup.Tests
{
    /// <summary>
    /// A user as the setup module's add-user wizard builds it (AddUserWizardDataSource.GetConfigurations; the wizard itself
    /// holds WPF types and doesn't load under Mono), sent as the wizard sends it: UsersAndGroupsService.AddUserAsync, the core
    /// module's DataService, then the PQZ XML request handed to the local server's RequestXML (the named pipe's method), in the
    /// session the client's log-in opened.
    /// </summary>
    public class AddUserTests
    {
        private static ICommunicationService InProcess(FENROBEXServiceServer localServer)
        {
            return new Answering<ICommunicationService>((name, args) =>
            {
                var request = (FENROBEXRequest)args[0];
                var response = (FENROBEXResponse)PQZxmlReader.ReadMessage(localServer.RequestXML(PQZxmlWriter.WriteMessage(request, true)));
                if (args[2] is Action<FENROBEXResponse, Guid, object, PQZStatus> callback)
                {
                    callback(response, request.ID, args[3], PQZStatus.OK);
                    return null;
                }
                return Task.FromResult(new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK));
            }).Object;
        }

        [Fact]
        public void AUserAddedThroughTheSetupModuleIsStoredByTheServersSecurityManager()
        {
            using var local = new LocalServer(DataBaseType.SQLite);
            var logger = new Answering<ILoggerFacade>((name, args) => null).Object;
            var communication = InProcess(local.Server);
            var dataService = new DataService(new EventAggregator(), communication, logger);
            dataService.Init();
            var server = dataService.GetLocalServer();
            // The server's own ID, as the client takes it from the server's identify answer when it connects.
            server.ID = local.ServerGuid;
            // The master admin logs in as the client's log-in page does.
            Assert.Equal(PQZStatus.OK, dataService.Login(server.GetServerCompositeKey(), "admin", "secret", false).Result);
            var users = new UsersAndGroupsService(new EventAggregator(), communication, logger, dataService);
            var wizardData = new AddUserWizardDataSource(server.GetServerCompositeKey(), users)
            {
                UserName = "Operator" + Guid.NewGuid().ToString("N").Substring(0, 8),
                Password = "Kq7#tRw2!xZp",
                SecurityLevelType = SecurityLevelType.Administrator,
            };
            var results = new List<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>();

            users.AddUserAsync(server.GetServerCompositeKey(), wizardData.GetConfigurations(), results.Add);
            users.AddUserAsync(server.GetServerCompositeKey(), wizardData.GetConfigurations(), results.Add);

            Assert.Equal(PQZStatus.OK, results[0].ResponseStatus);
            var stored = FENROBEXSecurityManager.Instance.GetUser(Guid.Parse(results[0].Response.GetConfigurationValue<string>(StandardConfigurationEnum.RequestID)), true, false, false);
            Assert.Equal(wizardData.UserName.ToLower(), stored.Credentials.UserName);
            Assert.True(stored.Permissions.IsAdmin);
            Assert.NotEqual(wizardData.Password, stored.Credentials.Password);
            // The wizard tells this one apart ("a user with the same name already exists").
            Assert.Equal(PQZStatus.CantSaveduplicateKey, results[1].ResponseStatus);
        }
    }
}
