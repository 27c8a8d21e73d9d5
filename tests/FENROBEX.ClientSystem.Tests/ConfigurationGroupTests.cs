using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Save;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.ClientSetup.Tests;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace FENROBEX.ClientSystem.Tests
{
    /// <summary>
    /// Configuration groups of the System workspace with the services the shell's container gives them answered in the
    /// test.
    /// </summary>
    public class ConfigurationGroupTests : IDisposable
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object> { { typeof(IEventAggregator), new EventAggregator() } };
        private readonly IServiceLocator _previous;
        private readonly Shell _shell;

        /// <summary>The shell's MEF container as the groups ask it for their services.</summary>
        private class Shell : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _services;
            public Shell(Dictionary<Type, object> services) { _services = services; }
            protected override object DoGetInstance(Type serviceType, string key) => _services.TryGetValue(serviceType, out object service) ? service : null;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        public ConfigurationGroupTests()
        {
            try { _previous = ServiceLocator.Current; } catch (InvalidOperationException) { }
            _shell = new Shell(_services);
            ServiceLocator.SetLocatorProvider(() => _shell);
        }

        public void Dispose()
        {
            if (_previous != null) ServiceLocator.SetLocatorProvider(() => _previous);
        }

        [Fact]
        public void AnEmailTestCannotStartAgainWhileItRunsAndLeavesThePageIdle()
        {
            var reply = new TaskCompletionSource<PQZStatus>();
            _services[typeof(ISystemService)] = new Answering<ISystemService>((name, args) => reply.Task).Object;
            var type = typeof(SMSConfigurationViewModel).Assembly.GetType("FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.EmailConfigurationGroupViewModule");
            var email = (ListConfigurationViewModel)Activator.CreateInstance(type, new BaseDataSourceConfiguration(), Dispatcher.CurrentDispatcher);
            type.GetProperty("TestMailAddress").SetValue(email, "operator@example.com");
            var test = (RelayCommand)type.GetProperty("TestEmailCommand").GetValue(email);
            var page = email.VisualState;

            test.Execute();

            Assert.False(test.CanExecute(null));
            reply.SetResult(PQZStatus.OK);
            Assert.True(test.CanExecute(null));
            Assert.Equal(page, email.VisualState);
        }

        /// <summary>The save dialog on the configuration the server (or its billing handler) answered with
        /// <paramref name="answer"/>.</summary>
        private SaveConfigurationViewModel Save(ChangedConfigurationsBase changes, object answer)
        {
            _services[typeof(IConfigurationService)] = new Answering<IConfigurationService>((name, args) => name == "UpdateServerConfigurationAsync" ? answer : null).Object;
            _services[typeof(ISystemService)] = new Answering<ISystemService>((name, args) => name == "SaveOrUpdateTOUConfiguration" ? answer : null).Object;
            var save = new SaveConfigurationViewModel(changes, false, false);
            save.OKCommand.Execute();
            return save;
        }

        private static void AssertTheDialogOffersTryAgainAndClose(SaveConfigurationViewModel save)
        {
            Assert.Equal(WizardVisualState.TryAgain, save.VisualState);
            Assert.True(save.CancelCommand.CanExecute());
            Assert.True(save.OKCommand.CanExecute());
        }

        [Fact]
        public void AServerConfigurationTheServerRefusesCanBeSavedAgainOrClosed()
        {
            var changes = new ServerChangedConfiguration { ServerKey = new ServerCompositeKey("net.pipe://localhost/FENROBEX5Local", Guid.NewGuid()), Group = ServerConfigurationGroup.General };
            var rejected = new ConfigurationParameterAndValueContainer();
            rejected.AddParamWithValue(StandardConfigurationEnum.NameOfServer, "Substation 1");

            AssertTheDialogOffersTryAgainAndClose(Save(changes, Task.FromResult(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.Failed))));
            AssertTheDialogOffersTryAgainAndClose(Save(changes, Task.FromResult(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(rejected, PQZStatus.OK))));
        }

        [Fact]
        public void ABillingCalendarTheServerRefusesCanBeSavedAgainOrClosed()
        {
            var billing = TOUTests.Billing(out TOUMainViewModel tou);
            TOUTests.AddSeason(tou, "Summer", 6, 9);
            // TOUTests' first use puts its own container in place.
            ServiceLocator.SetLocatorProvider(() => _shell);

            // The answer of a server without the energy module's licence (see SystemServiceTests).
            AssertTheDialogOffersTryAgainAndClose(Save(billing.GetUpdatedValues(), Task.FromResult(PQZStatus.PQZERR_Commands_LicenseNotSupportControl)));
        }

        [Fact]
        public void UnlinkingServersTheServerRefusesIsShownAsAFailure()
        {
            Tuple<PQZStatus, string> shown = null;
            Action<object[], Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>, string, string, bool> dialog =
                (data, unlink, message, title, closeOnSuccess) => shown = unlink(data, CancellationToken.None, (text, progress) => { });
            _services[typeof(IDialogController)] = new Answering<IDialogController>((name, args) => name == "get_OpendDialogCommand" ? dialog : null).Object;
            _services[typeof(IConfigurationService)] = new Answering<IConfigurationService>((name, args) => name == "DeleteSecondaryServer" ? (object)PQZStatus.Failed : null).Object;
            var secondary = new SecondaryServersConfigurationViewModel(new BaseDataSourceConfiguration(), Dispatcher.CurrentDispatcher);
            secondary.DependencyServers.Add(new SecondaryServerViewModel(new ServerCompositeKey("net.pipe://localhost/FENROBEX5Local", Guid.NewGuid()), "Substation 2") { IsSelected = true });

            ((RelayCommand)secondary.Commands.Last()).Execute();

            Assert.Equal(PQZStatus.Failed, shown.Item1);
        }

        [Fact]
        public void ClearingTheCertificateWhitelistSendsItsCertificatesForDeletion()
        {
            var server = new Client.Infrastructers.Data.Server(Guid.NewGuid(), "net.pipe://localhost/FENROBEX5Local", new Credentials());
            _services[typeof(IConfigurationService)] = new Answering<IConfigurationService>((name, args) => name == "GetServer" ? server : null).Object;
            var communication = new ServerCommunicationViewModule(new BaseDataSourceConfiguration { ServerKey = server.GetServerCompositeKey() }, Dispatcher.CurrentDispatcher);
            communication.ServerCertificates.Add(new CertificateObj("Client A", "A1B2"));
            communication.ServerCertificates.Add(new CertificateObj("Client B", "C3D4"));
            communication.ApplyNewValues(new ConfigurationParameterBase[0]);
            communication.CleanSSHFingerprints = true;

            communication.ClearWhiteListCommand.Execute(null);

            var sent = (ServerCommunicationChangedConfiguration)communication.GetUpdatedValues();
            Assert.Equal(2, sent.DeletedCertificates.Count);
            Assert.Empty(sent.NewCertificates);
            // The client's configuration service sends both the fingerprint clear and the deletion to the server.
            FENROBEXRequest request = null;
            var communicationService = new Answering<ICommunicationService>((name, args) =>
            {
                request = (FENROBEXRequest)args[0];
                return Task.FromResult(new FENROBEXResultStatusPair<FENROBEXResponse>(new FENROBEXResponse(), PQZStatus.OK));
            });
            var data = new Answering<IDataService>((name, args) => name == "GetServer" ? server : (object)Task.CompletedTask);
            new Client.CoreModule.Services.ConfigurationService(null, communicationService.Object, null, data.Object, null).UpdateServerConfigurationAsync(sent).Wait();
            Assert.Contains(request.GetRecords(), r => r is SetInstantConfigurationRecord s && s.ConfigurationParameters.Contains(StandardConfigurationEnum.STD_SSH_FINGERPRINTS));
            Assert.Contains(request.GetRecords(), r => r is OperationRequestRecord o && o.OperationType == OperationType.DeleteCertificateAvailableToClients);
        }
    }
}
