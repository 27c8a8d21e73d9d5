using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Converter;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDIF.Tests;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using Xunit;

namespace FENROBEX.AddIn.Tests
{
    /// <summary>
    /// The server's add-on manager (FENROBEX.Server) set up as FENROBEXManager does (global configurations, then the
    /// manager's Init) over the development data folder (with FENROBEX.LocalService's FENROBEX.config), whose AddOns
    /// folder the build fills.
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
            // Converter FENROBEX.PQDIFToPQZConverter (activated in its own application domain): its answer, not the wrapper's NaN.
            ConverterWrapper pqdif = (ConverterWrapper)_manager.GetConverterByName("PQDIF");
            Assert.Contains("PQDIF", _manager.GetConvertersCodes());
            Assert.Equal(0.0, pqdif.GetReadingPercentage(Guid.NewGuid()));

            // Task FENROBEX.Tasks.ExportCSVTask (activated in an add-in process): listed in its group and creating its task.
            Assert.True(_manager.IsTasksLoaded);
            Assert.Contains(_manager.GetTasksByGroup("Export"), t => t.Contains("<Code>ExportCSV</Code>"));
            ITaskFactory csv = _manager.GetTaskFactory("ExportCSV");
            Assert.Equal("CSV", csv.TaskType);
            Assert.NotNull(csv.CreateInstance(Guid.NewGuid(), "csv"));

            // Tear-down through the add-in's controller: the converter's domain is unloaded and the wrapper answers alone.
            pqdif.ShutdownAddon();
            Assert.True(double.IsNaN(pqdif.GetReadingPercentage(Guid.NewGuid())));
            pqdif.Start();
        }

        [Fact]
        public void ServerConvertsAnIncomingPQDIFFileIntoPQZRecords()
        {
            // As FENROBEXFileProcessManager hands a component's incoming file to its converter and reads the records.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pqd");
            File.WriteAllBytes(file, PQDIFFiles.OneDayOfV1N());
            ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue<string>(StandardConfigurationEnum.TempFolder, Path.GetTempPath());
            configuration.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, Guid.NewGuid().ToString());
            IConverter converter = _manager.GetConverterByName("PQDIF");
            List<FENROBEXRecordBase> records = new List<FENROBEXRecordBase>();
            FENROBEX.AddOn.HostView.Converter.IOperationStatus status;
            using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.ReadWrite))
            {
                Assert.Equal(ConverterRecordCode.Success, converter.InitiateConverter(PQZxmlWriter.WriteParameterAndValueContainer(configuration, false), new[] { input }, out Guid id).StatusCode);
                Stream record = new MemoryStream();
                while ((status = converter.GetNextRecord(id, ref record, out _)).StatusCode == ConverterRecordCode.Success)
                {
                    record.Position = 0;
                    records.AddRange(PQZBinaryReader.ReadMessage(record, null, false).GetRecords());
                    record = new MemoryStream();
                }
            }
            File.Delete(file);

            // The file's V1N series reach the server: the minimum series first, value by value.
            Assert.Equal(ConverterRecordCode.NoMoreRecords, status.StatusCode);
            List<MeasurementParameterAndValues> v1n = records.OfType<BaseDataRecord>().Single().MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
            Assert.Equal(3, v1n.Count);
            Assert.Equal("V1N_IS2HOUR_B2HOUR_NONE", v1n[0].MeasurementParameter.ToString());
            Assert.Equal(new float[] { 5, 15, 25, 35, 35, 35, 35, 15, 5, -2, 0, 1 }, v1n[0].MeasurementValues.Select(v => ((BaseDataValue<float>)v).Value));
        }

        [Fact]
        public void ServerActivatesTheBuiltGatewaysThatNeedNoLicence()
        {
            // The server's own PQZ gateway and FENROBEX.Jalrino.Gateway are initialised and opened;
            // FENROBEX.ModbusGateway needs a licence that is not installed, so it is found but neither activated nor
            // offered.
            GatewayWrapper jalrino = _manager.GetGatewayByName("Jalrino UF2");
            Assert.True(jalrino.IsInitialized);
            Assert.Equal(string.Empty, jalrino.Status);
            Assert.Equal("Not licenced", _manager.GetGatewayByName("Modbus").Status);
            Assert.Contains("PQZ", _manager.GetGatewaysCodes());
            Assert.DoesNotContain("Modbus", _manager.GetGatewaysCodes());
        }
    }
}
