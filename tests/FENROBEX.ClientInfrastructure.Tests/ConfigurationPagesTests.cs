using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.ClientSetup.Tests;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    /// <summary>
    /// Configuration parameters of a component with the services the shell's container gives them answered in the test.
    /// </summary>
    public class ConfigurationPagesTests : IDisposable
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly IServiceLocator _previous;

        /// <summary>The shell's MEF container as the parameters ask it for their services.</summary>
        private class Shell : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _services;
            public Shell(Dictionary<Type, object> services) { _services = services; }
            protected override object DoGetInstance(Type serviceType, string key) => _services.TryGetValue(serviceType, out object service) ? service : null;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        public ConfigurationPagesTests()
        {
            try { _previous = ServiceLocator.Current; } catch (InvalidOperationException) { }
            var shell = new Shell(_services);
            ServiceLocator.SetLocatorProvider(() => shell);
        }

        public void Dispose()
        {
            if (_previous != null) ServiceLocator.SetLocatorProvider(() => _previous);
        }

        [Fact]
        public void ADeviceScanThatLosesTheServerEndsAsFailedAndLetsTheUserCloseOrScanAgain()
        {
            // The connection to the server drops while it looks for devices.
            _services[typeof(IConfigurationService)] = new Answering<IConfigurationService>((name, args) =>
                name == "GetListOfDevicesAsync" ? Task.FromException<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(new TimeoutException("The server did not answer."))
                : name == "GetG3Devices" ? (object)Task.FromException<FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>>(new TimeoutException("The server did not answer."))
                : null).Object;
            var deviceIp = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_IP);
            var scan = new DeviceIPConfigurationParameterViewModel(new ClientConfigurationParameterAndValue(deviceIp, new FENROBEXValue<string>("127.0.0.1", deviceIp.ParameterType), PQZStatus.OK), "G5");

            scan.IsOpened = true;

            Assert.Equal(MessageWindowVisualState.Fail, scan.VisualState);
            Assert.True(scan.CanClose);
            Assert.True(scan.ScanDevicesCommand.CanExecute());

            // The gateway's search for the devices on its port.
            var gateway = new GatewayConfigurationParameterViewModel(new ClientConfigurationParameterAndValue(new CustomConfiguration(CustomConfigurationEnum.Transport, FENROBEXType.STRING), new FENROBEXValue<string>("Telbetec", FENROBEXType.STRING), PQZStatus.OK));

            gateway.IsOpened = true;

            Assert.Equal(WizardVisualState.Failed, gateway.VisualState);
        }
    }
}
