using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.SetupModule.ViewModels.Users;
using FENROBEX.Client.SetupModule.ViewModels.Users.Wizard;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.Managers.Security;
using FENROBEX.LocalService.Tests;
using System.Threading.Tasks;
using FENROBEX.Server.Service;
using Microsoft.Practices.Prism.Events;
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
        /// <summary>
        /// FENROBEX.Client.Communication's ICommunicationService: each request to the local server's RequestXML (a
        /// notice to its PushChanges), a request the server fails on reported as FENROBEX.Client.Communication reports
        /// it; the answers are kept in order when a list is given.
        /// </summary>
        internal static ICommunicationService InProcess(FENROBEXServiceServer localServer, List<Tuple<FENROBEXRequest, FENROBEXResponse>> answers = null)
        {
            return new Answering<ICommunicationService>((name, args) =>
            {
                var request = (FENROBEXRequest)args[0];
                var result = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.Communication_ExceptionWCF);
                try
                {
                    var response = name == "NotifyRemoteServer"
                        ? (FENROBEXResponse)PQZBinaryReader.ReadMessage(localServer.PushChanges(PQZBinaryWriter.WriteMessage(request)))
                        : (FENROBEXResponse)PQZxmlReader.ReadMessage(localServer.RequestXML(PQZxmlWriter.WriteMessage(request, true)));
                    answers?.Add(Tuple.Create(request, response));
                    result = new FENROBEXResultStatusPair<FENROBEXResponse>(response, PQZStatus.OK);
                }
                catch (Exception)
                {
                }
                if (args.Length > 3 && args[2] is Action<FENROBEXResponse, Guid, object, PQZStatus> callback)
                {
                    callback(result.Response, request.ID, args[3], result.ResponseStatus);
                    return null;
                }
                return name == "Request" ? (object)result : Task.FromResult(result);
            }).Object;
        }

        [Fact]
        public void AUserAddedThroughTheSetupModuleIsStoredByTheServersSecurityManager()
        {
            // The master admin logs in as the client's log-in page does.
            using var client = new LoggedInClient();
            var server = client.Server;
            var users = new UsersAndGroupsService(new EventAggregator(), client.Communication, client.Logger, client.Data);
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

        [Fact]
        public void ARuleRestoredAfterItsRemovalKeepsTheValuesEditedInItsParts()
        {
            var tag = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);
            var users = new Answering<IUsersAndGroupsService>((name, args) => name == "GetServerTags" ? new List<ConfigurationParameterBase> { tag } : null).Object;
            var data = new UserGroupDataSourceBase(new ServerCompositeKey("net.pipe://localhost/test", Guid.NewGuid()));
            data.AddRule(PermissionLevel.Allow, new[] { new ConfigurationParameterAndValue(tag, new FENROBEXValue<string>("North", FENROBEXType.STRING), PQZStatus.OK) });
            var rules = new PermissionRulesWorkspaceViewModel(users, data);
            var commands = rules.Commands.ToList();

            // The rule is removed, then the removal is cancelled, and its part is given another value.
            rules.SelectedItem = rules.Rules[0];
            commands[1].Execute(null);
            commands[2].Execute(null);
            rules.Rules[0].RuleParts[0].SelectedTagValue = new FENROBEXValue<string>("South", FENROBEXType.STRING);

            var stored = data.GetRules().Values.Single().Cast<ConfigurationParameterAndValue>().Single();
            Assert.Equal("South", ((FENROBEXValue<string>)stored.ConfigurationValue).Value);
        }
    }
}
