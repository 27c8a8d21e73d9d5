using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using Xunit;
using EventRecord = FENROBEX.Server.Common.Data.FromStorage.EventRecord;
using IDALEventRecord = FENROBEX.Server.Common.Data.FromStorage.IDALEventRecord;

namespace FENROBEX.Security.Tests
{
    public class PQZIPExportImportTests
    {
        [Fact]
        public void NodeRecordsExportedToAPQZIPFileAreImportedBackAsTheSameRecords()
        {
            var start = new DateTime(2021, 3, 4, 10, 0, 0);
            var binary = new PQBinaryRecord(start.Ticks, start.AddSeconds(1).Ticks, 50);
            binary.Device = new DeviceInfo { SiteName = "North substation", ConnectionPoint = "Feeder 7", AnalyzerProductName = "G4500",
                                             AnalyzerHardwareVersion = "1.2", AnalyzerSoftwareVersion = "4.5.6", AnalyzerDeviceSerialNumber = "00-11-22-33",
                                             UserName = "operator", CompanyName = "Utility", NetworkTopology = NetworkTopology.Wye, NetworkNominal = 230 };
            binary.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.02, 49.97 }, new ushort[] { 20, 30 }));
            var binaries = new Package();
            binaries.Add(binary);
            var events = new EventRecord();
            ((IDALEventRecord)events).AddEvent(new PQEvent { Code = EventCode.G4K_PQ_VOLT_DIP, Severity = 3, Value = 182.5f, Deviation = 20f,
                                                             Phases = 2, StartTime = start.AddMinutes(5), EndTime = start.AddMinutes(5).AddSeconds(2) });
            var energies = new EnergyRecord();
            var energyValues = (IDALEnergyRecord)energies;
            energyValues.SetTimeVector(new List<long> { start.Ticks }, new List<long> { start.AddMinutes(15).Ticks });
            foreach (EnergyType type in new[] { EnergyType.kw_in, EnergyType.kw_out, EnergyType.kVA, EnergyType.kVAr_in, EnergyType.kVAr_out })
                energyValues.SetEnergyValues(type, new List<float> { type == EnergyType.kw_in ? 12.5f : 1f });
            INodeDAL node = StoreStandIn.Of<INodeDAL>(new Dictionary<string, Func<object[], object>>
            {
                { "RequestData", args => binaries }, { "GetEvents", args => events }, { "GetEnergy", args => energies }
            });

            string file = "Export_" + Guid.NewGuid().ToString("N") + ".PQZip";
            using (var output = new FileStream(file, FileMode.Create))
                Assert.True(new FENROBEX.PQZIPExporter.PQZIPExporter(node).Export(new List<BinaryParameter> { BinaryParameter.Frequency },
                    new List<EventType> { EventType.G4K_PQ, EventType.MeteringEnergy }, start, start.AddHours(1), output));
            var importer = new FENROBEX.PQZIPImporter.PQZIPImporter(file);
            importer.OpenStream();
            Package imported = importer.Import(0);
            importer.CloseStream();
            File.Delete(file);

            var data = imported.Items.OfType<PQBinaryRecord>().Single();
            Assert.Equal(new[] { start.Ticks, start.AddSeconds(1).Ticks }, new[] { data.StartTimeTicks, data.EndTimeTicks });
            var frequency = Assert.IsType<BinaryFrequencySignal>(data[BinaryParameter.Frequency]);
            Assert.Equal(new[] { 50.02, 49.97 }, frequency.Values);
            Assert.Equal("North substation", imported.Items.OfType<FENROBEX.Node.Common.Data.ToStorage.DeviceInfoRecord>().Last().Info.SiteName);
            var dip = (PQEvent)imported.Items.OfType<FENROBEX.Server.Common.Data.ToStorage.EventRecord>().Single().EventItem;
            Assert.Equal(new object[] { EventCode.G4K_PQ_VOLT_DIP, 3, 182.5f, start.AddMinutes(5) }, new object[] { dip.Code, dip.Severity, dip.Value, dip.StartTime });
            var energy = imported.Items.OfType<FENROBEX.Node.Common.Data.ToStorage.EnergyRecord>().Single();
            Assert.Equal(new[] { 12.5f, 1f }, new[] { energy.Kw_in, energy.KVA });
        }
    }
}
