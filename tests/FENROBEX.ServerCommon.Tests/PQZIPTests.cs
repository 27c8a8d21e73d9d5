using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Node.Common.Data;
using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Records;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;
using Xunit;
using Record = FENROBEX.PQZIP.Records.Record;

namespace FENROBEX.ServerCommon.Tests
{
    public class PQZIPTests
    {
        static readonly long Start = new DateTime(2021, 3, 4, 10, 0, 0).Ticks;

        static InfoRecord NewInfoRecord()
        {
            return new InfoRecord(new InfoRecord.InfoArgs
            {
                SiteName = "North substation", ConnectionPoint = "Feeder 7", AnalyzerProductName = "G4500",
                AnalyzerHWVersion = "1.2", AnalyzerSWVersion = "4.5.6", AnalyzerDeviceSerialNumber = "00-11-22-33",
                UserName = "operator", CompanyName = "Utility", Technology = 4, Topology = NetworkTopology.Wye, NetworkNominal = 50
            });
        }

        static FENROBEX.Server.Common.Data.FromStorage.EventRecord Events(EventBase ev)
        {
            var events = new FENROBEX.Server.Common.Data.FromStorage.EventRecord();
            ((IDALEventRecord)events).AddEvent(ev);
            return events;
        }

        [Fact]
        public void RecordsWrittenToAPQZIPFileAreReadBackWithTheirValues()
        {
            var info = NewInfoRecord();
            var data = new DataRecord(Start, Start + TimeSpan.FromSeconds(1).Ticks, info);
            data.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.02, 49.97 }, new ushort[] { 20, 30 }));
            info.DescriptorTypes = data.Parameters;

            var pq = new PQEvent { Code = EventCode.G4K_PQ_VOLT_DIP, Severity = 3, Value = 182.5f, Deviation = 20f, Phases = 2,
                                   StartTime = new DateTime(Start), EndTime = new DateTime(Start).AddSeconds(2) };
            var system = new SystemEvent { Code = EventCode.G4K_POWER_UP, StartTime = new DateTime(Start), EndTime = new DateTime(Start),
                                           AditionalBinaryData = new byte[] { 7, 8, 9 } };

            var energies = new FENROBEX.Node.Common.Data.FromStorage.EnergyRecord();
            var energyDal = (FENROBEX.Node.Common.Data.FromStorage.IDALEnergyRecord)energies;
            energyDal.SetTimeVector(new List<long> { Start }, new List<long> { Start + TimeSpan.FromMinutes(15).Ticks });
            energyDal.SetEnergyValues(EnergyType.kw_in, new List<float> { 12.5f });
            energyDal.SetEnergyValues(EnergyType.kw_out, new List<float> { 0.5f });
            energyDal.SetEnergyValues(EnergyType.kVA, new List<float> { 13f });
            energyDal.SetEnergyValues(EnergyType.kVAr_in, new List<float> { 2f });
            energyDal.SetEnergyValues(EnergyType.kVAr_out, new List<float> { 0f });
            var temperatures = new FENROBEX.Node.Common.Data.FromStorage.TemperatureRecord();
            var temperatureDal = (FENROBEX.Node.Common.Data.FromStorage.IDALTemperatureRecord)temperatures;
            temperatureDal.SetTimeVector(new List<long> { Start });
            temperatureDal.SetTemperatureValues(TemperatureParameter.InternalDSP, new List<float> { 45f });
            temperatureDal.SetTemperatureValues(TemperatureParameter.InternalPSU, new List<float> { 38.5f });
            temperatureDal.SetTemperatureValues(TemperatureParameter.External, new List<float> { -5f });

            var stream = new MemoryStream();
            var writer = new PQZIPStreamWriter(stream);
            writer.Write(data);
            writer.Write(new PQEventRecord(Events(pq), 0));
            writer.Write(new SystemEventRecord(Events(system), 0));
            writer.Write(new EnergyEventRecord(energies, 0));
            writer.Write(new TemperatureEventRecord(temperatures, 0));
            writer.Close();

            var reader = new PQZIPStreamReader(new MemoryStream(stream.ToArray()));
            reader.Open();
            var records = new List<Record>();
            Record record;
            while ((record = reader.Read()) != null)
                records.Add(record);

            Assert.Equal(new DateTime(Start), reader.FileStartTime);
            Assert.Equal(new DateTime(Start).AddSeconds(1), reader.FileEndTime);
            Assert.Equal(6, records.Count);

            var readInfo = Assert.IsType<InfoRecord>(records[0]);
            Assert.Equal("North substation", readInfo.SiteName);
            Assert.Equal("Feeder 7", readInfo.ConnectionPoint);
            Assert.Equal("00-11-22-33", readInfo.AnalyzerDeviceSerialNumber);
            Assert.Equal(NetworkTopology.Wye, readInfo.Topology);

            var readData = Assert.IsType<DataRecord>(records[1]);
            Assert.Equal(Start, readData.StartTimeTicks);
            var frequency = Assert.IsType<BinaryFrequencySignal>(readData[BinaryParameter.Frequency]);
            Assert.Equal(new[] { 50.02, 49.97 }, frequency.Values);
            Assert.Equal(new ushort[] { 20, 30 }, frequency.CycleVector);

            var readPQ = Assert.IsType<PQEventRecord>(records[2]);
            Assert.Equal(EventCode.G4K_PQ_VOLT_DIP, readPQ.EventCode);
            Assert.Equal(3, readPQ.Severity);
            Assert.Equal(182.5f, readPQ.Value);
            Assert.Equal(2f, readPQ.DurationInSeconds);
            Assert.Equal(20f, readPQ.Deviation, 1);
            Assert.Equal(2, readPQ.Phase);

            var readSystem = Assert.IsType<SystemEventRecord>(records[3]);
            Assert.Equal(EventCode.G4K_POWER_UP, readSystem.EventCode);
            Assert.Equal(new byte[] { 7, 8, 9 }, readSystem.AditionalBinaryData);

            var readEnergy = Assert.IsType<EnergyEventRecord>(records[4]);
            Assert.Equal(EnergyEventRecord.EVENT_CODE, readEnergy.MeteringEventCode);
            Assert.Equal(Start, readEnergy.StartTime);
            Assert.Equal(new[] { 12.5f, 0.5f, 13f, 2f, 0f }, new[] { readEnergy.Kw_in, readEnergy.Kw_out, readEnergy.KVA, readEnergy.KVAr_in, readEnergy.KVAr_out });

            var readTemperature = Assert.IsType<TemperatureEventRecord>(records[5]);
            Assert.Equal(45f, readTemperature.DSP, 1);
            Assert.Equal(38.5f, readTemperature.PSU, 1);
            Assert.Equal(-5f, readTemperature.ExternalTemperature, 1);
        }

        [Fact]
        public void AConfigurationThatChangesIsWrittenAgainBeforeTheDataRecordedUnderIt()
        {
            var stream = new MemoryStream();
            var writer = new PQZIPStreamWriter(stream);
            foreach (var topology in new[] { NetworkTopology.Wye, NetworkTopology.Delta })
            {
                var info = NewInfoRecord();
                info.Topology = topology;
                var data = new DataRecord(Start, Start + TimeSpan.FromSeconds(1).Ticks, info);
                data.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.0 }, new ushort[] { 50 }));
                info.DescriptorTypes = data.Parameters;
                writer.Write(data);
            }
            writer.Close();

            Assert.Equal(new[] { NetworkTopology.Wye, NetworkTopology.Delta }, ReadAll(stream).OfType<InfoRecord>().Select(i => i.Topology).ToArray());
        }

        [Fact]
        public void AFileOfEventsOnlyClosesAndReadsBack()
        {
            var stream = new MemoryStream();
            var writer = new PQZIPStreamWriter(stream);
            writer.Write(new SystemEventRecord(Events(new SystemEvent { Code = EventCode.G4K_POWER_UP, StartTime = new DateTime(Start), EndTime = new DateTime(Start) }), 0));
            writer.Close();

            Assert.Equal(EventCode.G4K_POWER_UP, Assert.IsType<SystemEventRecord>(ReadAll(stream).Single()).EventCode);
        }

        static List<Record> ReadAll(MemoryStream written)
        {
            var reader = new PQZIPStreamReader(new MemoryStream(written.ToArray()));
            reader.Open();
            var records = new List<Record>();
            Record record;
            while ((record = reader.Read()) != null)
                records.Add(record);
            return records;
        }

        [Fact]
        public void APQZIPFileIsConvertedToFENROBEXDataRecordsWithItsValues()
        {
            var info = NewInfoRecord();
            var data = new DataRecord(Start, Start + TimeSpan.FromSeconds(1).Ticks, info);
            data.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.02, 49.97 }, new ushort[] { 20, 30 }));
            info.DescriptorTypes = data.Parameters;
            var pq = new PQEvent { Code = EventCode.G4K_PQ_VOLT_DIP, Severity = 3, Value = 182.5f, Deviation = 20f, Phases = 2,
                                   StartTime = new DateTime(Start), EndTime = new DateTime(Start).AddSeconds(2) };
            var energies = new FENROBEX.Node.Common.Data.FromStorage.EnergyRecord();
            var energyDal = (FENROBEX.Node.Common.Data.FromStorage.IDALEnergyRecord)energies;
            energyDal.SetTimeVector(new List<long> { Start }, new List<long> { Start + TimeSpan.FromMinutes(15).Ticks });
            foreach (var value in new[] { Tuple.Create(EnergyType.kw_in, 12.5f), Tuple.Create(EnergyType.kw_out, 0.5f), Tuple.Create(EnergyType.kVA, 13f),
                                          Tuple.Create(EnergyType.kVAr_in, 2f), Tuple.Create(EnergyType.kVAr_out, 1f) })
                energyDal.SetEnergyValues(value.Item1, new List<float> { value.Item2 });

            var stream = new MemoryStream();
            var writer = new PQZIPStreamWriter(stream);
            writer.Write(data);
            writer.Write(new PQEventRecord(Events(pq), 0));
            writer.Write(new EnergyEventRecord(energies, 0));
            writer.Close();

            var records = new List<FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase>();
            using (var reader = new PQZIPReader(new MemoryStream(stream.ToArray())))
            {
                FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase record;
                for (int i = 0; i < 20 && reader.GetNextRecord(out record).Status != FENROBEX.Data.FileProcess.RecordCode.EndOfStream; i++)
                    records.Add(record);
                Assert.False(reader.HasErrors);
            }

            var configuration = records.OfType<FENROBEX.Data.RecordsContainer.Records.BaseConfigurationRecord>().Single().TimeToConfigurationContainerDictionary.Values.Single();
            string site, serial;
            Assert.True(configuration.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_SITE_NAME, out site));
            Assert.True(configuration.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.DEVICE_SERIAL_NUMBER, out serial));
            Assert.Equal(new[] { "North substation", "00-11-22-33" }, new[] { site, serial });

            var chunk = records.OfType<FENROBEX.Data.RecordsContainer.Records.BasePQZRecord>().Single().Chunks.Single();
            Assert.Equal(new DateTime(Start), chunk.StartTime.DateTime);
            Assert.Equal(50u, chunk.NumOfCycles);
            FENROBEX.Data.Binary.Chunks.Data.Channels.ChannelDataBase channel;
            Assert.True(chunk.ChannelBaseDataContainer.TryGetChannel(194, out channel, Guid.Empty));
            var frequency = (FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue.ChannelSimpleAnalogue32FormatedData)channel.GetFormatedData();
            Assert.Equal(new ushort[] { 20, 30 }, frequency.Cycles);
            Assert.Equal(new[] { 50.02, 49.97 }, frequency.Amplitude.Select(a => Math.Round(a * frequency.MultFactor.Value / int.MaxValue, 4)));

            var dip = Assert.IsType<FENROBEX.Data.Events.PQEvent>(records.OfType<FENROBEX.Data.RecordsContainer.Records.EventsRecord>().SelectMany(e => e.GetEventsContainer().GetAllEvents()).Single());
            Assert.Equal(FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_DIP, dip.Class);
            Assert.Equal(new DateTime(Start), dip.StartTime.DateTime);
            Assert.Equal(TelroLor.PQZTimeSpan.FromSeconds(2).TicksTelroLor, dip.Duration.TicksTelroLor);
            Assert.Equal(182.5f, dip.Value);
            Assert.Equal(80f, dip.Deviation, 1);
            Assert.Equal(new[] { 2 }, dip.Channels);

            var energy = records.OfType<FENROBEX.Data.RecordsContainer.Records.BaseDataRecord>().Single();
            Assert.Equal(new DateTime(Start).AddMinutes(15), energy.EndTime.DateTime);
            Assert.Equal(new[] { 12.5f, 0.5f, 2f, 1f, 13f }, energy.MeasurementContainer.GetAllMeasurementsParameterAndValues().Select(m => m.GetBaseDataValue<float>().Single().Value));
        }

        [Fact]
        public void SimpleParameterDataCountsOnlyTheWrittenRecordsAndAFarChannelKeepsItsNumber()
        {
            var type = PQZIPEnumerations.SimpleParameterType.Double;
            var signal = new BinarySimpleParameterSignal(new Dictionary<int, BinarySimpleParameterSignal.BinarySimpleParameterChannel>
            {
                { 1, new BinarySimpleParameterSignal.BinarySimpleParameterChannel(new ushort[] { 10 }, new[] { 2.5 }, type) },
                { 2, new BinarySimpleParameterSignal.BinarySimpleParameterChannel(new ushort[] { 10 }, new[] { 0.0 }, type) },
                { 300, new BinarySimpleParameterSignal.BinarySimpleParameterChannel(new ushort[] { 10 }, new[] { 4.0 }, type) },
            });

            int withData;
            byte[] data = signal.GenerateOriginalData(out withData);

            // Channel 1, a filler at 257 (1 + 255 + 1), then channel 300 (257 + 42 + 1); 15 bytes a record.
            Assert.Equal(3, BitConverter.ToUInt16(data, 0));
            Assert.Equal(new byte[] { 1, 255, 42 }, new[] { data[2], data[17], data[32] });
            Assert.Equal(47, data.Length);
            Assert.Equal(2, withData);
        }
    }
}
