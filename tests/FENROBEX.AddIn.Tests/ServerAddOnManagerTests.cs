using System;
using System.IO;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using Xunit;

namespace FENROBEX.AddIn.Tests
{
    /// <summary>
    /// The server's add-on manager (143) set up as FENROBEXManager does (global configurations, then the manager's
    /// Init) over the development data folder (with 112's FENROBEX.config), whose AddOns folder the build fills.
    /// </summary>
    public sealed class InitialisedAddOnManager
    {
        public readonly FENROBEXAddOnManager Manager;

        public InitialisedAddOnManager()
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            string dataFolder = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FENROBEX.config"), Path.Combine(dataFolder, "FENROBEX.config"), true);
            FENROBEXGlobalConfigurations.Instance.Initiate(false);
            Manager = FENROBEXAddOnManager.Instance;
            Manager.Init();
        }
    }

    public class ServerAddOnManagerTests : IClassFixture<InitialisedAddOnManager>
    {
        private readonly FENROBEXAddOnManager _manager;

        public ServerAddOnManagerTests(InitialisedAddOnManager initialised)
        {
            _manager = initialised.Manager;
        }

        [Fact]
        public void ServerFindsAndActivatesTheBuiltConvertersAndTasks()
        {
            // Converter 012 (activated in its own application domain): its answer, not the wrapper's NaN.
            ConverterWrapper pqdif = (ConverterWrapper)_manager.GetConverterByName("PQDIF");
            Assert.Contains("PQDIF", _manager.GetConvertersCodes());
            Assert.Equal(0.0, pqdif.GetReadingPercentage(Guid.NewGuid()));

            // Task 108 (activated in an add-in process): listed in its group and creating its task.
            Assert.True(_manager.IsTasksLoaded);
            Assert.Contains(_manager.GetTasksByGroup("Export"), t => t.Contains("<Code>ExportCSV</Code>"));
            ITaskFactory csv = _manager.GetTaskFactory("ExportCSV");
            Assert.Equal("CSV", csv.TaskType);
            Assert.NotNull(csv.CreateInstance(Guid.NewGuid(), "csv"));

            // Tear-down through the add-in's controller: the converter's domain is unloaded and the wrapper answers alone.
            pqdif.ShutdownAddon();
            Assert.True(double.IsNaN(pqdif.GetReadingPercentage(Guid.NewGuid())));
        }

        [Fact]
        public void ServerActivatesTheBuiltGatewaysThatNeedNoLicence()
        {
            // The server's own PQZ gateway and 035 are initialised and opened; 065 needs a licence that is not
            // installed, so it is found but neither activated nor offered.
            GatewayWrapper jalrino = _manager.GetGatewayByName("Jalrino UF2");
            Assert.True(jalrino.IsInitialized);
            Assert.Equal(string.Empty, jalrino.Status);
            Assert.Equal("Not licenced", _manager.GetGatewayByName("Modbus").Status);
            Assert.Contains("PQZ", _manager.GetGatewaysCodes());
            Assert.DoesNotContain("Modbus", _manager.GetGatewaysCodes());
        }
    }
}
