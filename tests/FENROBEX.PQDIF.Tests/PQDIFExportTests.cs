using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQZxml;
using TelroLor;
using Xunit;

namespace FENROBEX.PQDIF.Tests
{
    /// <summary>
    /// The PQDIF export task's step: a component's configuration and measurements converted by the PQDIF engine and
    /// written to the component's file, then read back by the engine's PQDIF reader.
    /// </summary>
    public class PQDIFExportTests
    {
        private static readonly PQZDateTime Start = new PQZDateTime(2024, 1, 2, 3, 0, 0);

        [Fact]
        public void EachGroupIsWrittenWithItsOwnCharacteristic()
        {
            PQDIFRecord record = Export(null, Parameter(1, Group.THDEVEN), Parameter(1, Group.THDODD), Parameter(1, Group.Crest));

            // Series 0 of each channel is the time; series 1 the parameter's values.
            var characteristics = record.DataSourceRecords[0].ChannelDefinitions.Select(c => c.SeriesDefinitions[1].QuantityCharacteristicID).ToList();
            Assert.Equal(new QuantityCharacteristicsTag?[] { QuantityCharacteristicsTag.ID_QC_EVEN_THD_RMS, QuantityCharacteristicsTag.ID_QC_ODD_THD_RMS,
                QuantityCharacteristicsTag.ID_QC_CREST_FACTOR }, characteristics);
        }

        [Fact]
        public void EventObservationNamesTheTriggeredPhaseChannelOnce()
        {
            // A sag on phase A: channel 1 (V1N, average and maximum) is the triggered channel, channel 2 (V2N) is not.
            var sag = new PQEvent(Start, Start + PQZTimeSpan.FromMinutes(10), PQZTimeSpan.FromMinutes(10), EventClass.Sag, 0, 0, 0, 200f, 0f,
                new[] { 1 }, new uint[0], new uint[0], new EventPhases(new HashSet<EventsPhasesEnum> { EventsPhasesEnum.PhaseA }), string.Empty);
            PQDIFRecord record = Export(sag, Parameter(1, Group.RMS), Parameter(1, Group.RMS, QuantityEnum.QMAX), Parameter(2, Group.RMS));

            PQDIFObservationRecord observation = record.DataSourceRecords[0].InnerDataSourceDataAndInfo.OfType<PQDIFObservationRecord>().Single();
            Assert.Equal("RMS 1", record.DataSourceRecords[0].ChannelDefinitions[0].ChannelName);
            Assert.Equal(new uint[] { 0 }, observation.ChannelTriggerIdx);
        }

        [Fact]
        public void RecordsOfOtherChannelsKeepTheirChannels()
        {
            // A PQZ stream of two data records, channel 1's ten minute values and, twenty minutes on, channel 2's.
            FENROBEXRecordsContainer records = Records(Parameter(1, Group.RMS));
            var times = new List<PQZDateTime> { Start + PQZTimeSpan.FromMinutes(20), Start + PQZTimeSpan.FromMinutes(30) };
            var values = new MeasurementParameterAndValuesContainer();
            values.Add(Parameter(2, Group.RMS), new List<BaseValue> { new BaseDataValue<float>(231f, FENROBEXType.REAL4), new BaseDataValue<float>(232f, FENROBEXType.REAL4) });
            records.AddRecord(new BaseDataRecord(Guid.Empty, PQZStatus.OK, times[0], times[1], times[0], times[1], times, values));
            var output = new MemoryStream();
            new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreatePQDIFFileFromPQZWithoutComponent(Names(), records, output, out List<string> log);

            FENROBEXRecordsContainer back = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(new MemoryStream(output.ToArray()), out log);
            Assert.Empty(log);
            Assert.Equal(new[] { "STD_RMS_IS10MIN_B10MIN_NONE_CH_1", "STD_RMS_IS10MIN_B10MIN_NONE_CH_2" }, back.GetRecords().OfType<BaseDataRecord>()
                .Select(r => r.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementParameter.ToString()));
        }

        private static ChannelMeasurementParameter Parameter(uint channel, Group group, QuantityEnum quantity = QuantityEnum.QAVG) =>
            new ChannelMeasurementParameter(channel, group, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B10MIN, quantity, AvgCalculationType.RMS);

        /// <summary>Exports the parameters (for the event, if any) as the export task does, and reads the file back.</summary>
        private static PQDIFRecord Export(EventBase eventBase, params ChannelMeasurementParameter[] parameters)
        {
            string file = Path.GetTempFileName();
            var component = new ComponentMeasurementPoint(Guid.Empty, 0);
            var engine = new PQSPQDIFEngine(null, null, null, null, Guid.Empty);
            FileStream output = new FileStream(file, FileMode.Create);
            engine.SetWritterForComponent(component, ref output);
            engine.CreatePQDIFFileFromPQZ(component, Names(), Records(parameters), out List<string> log, eventBase);
            engine.DisposeComponentWriter(component);
            Assert.Empty(log);

            using (var input = new StreamReader(new MemoryStream(File.ReadAllBytes(file))))
            {
                File.Delete(file);
                return new PQDIFReader(input, false).GetNextRecord();
            }
        }

        /// <summary>The export task's record and task names.</summary>
        private static string Names()
        {
            var names = new ConfigurationParameterAndValueContainer();
            names.AddParamWithValue(StandardConfigurationEnum.RecordTitle, "record");
            names.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, "task");
            return PQZxmlWriter.WriteParameterAndValueContainer(names);
        }

        /// <summary>The component's configuration and ten minute values of the parameters of channels 1 (V1N) and 2 (V2N).</summary>
        private static FENROBEXRecordsContainer Records(params ChannelMeasurementParameter[] parameters)
        {
            var mapping = new SystemElectricalMappingByTime();
            mapping.ChannelToPhaseMapping[1] = new PhaseSortedByTimes();
            mapping.ChannelToPhaseMapping[1].Add(new PhaseAndTimes(PhaseMeasurementEnum.UV1N, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor));
            mapping.ChannelToPhaseMapping[2] = new PhaseSortedByTimes();
            mapping.ChannelToPhaseMapping[2].Add(new PhaseAndTimes(PhaseMeasurementEnum.UV2N, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor));
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, Start);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, Start + PQZTimeSpan.FromHours(1));
            configuration.AddParamWithValue(StandardConfigurationEnum.SystemElectricalMappingXML, XMLSystemElectricalMappingUtils.WriteToXMLString(mapping, false));
            var times = new List<PQZDateTime> { Start, Start + PQZTimeSpan.FromMinutes(10) };
            var values = new MeasurementParameterAndValuesContainer();
            foreach (var parameter in parameters)
                values.Add(parameter, new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4), new BaseDataValue<float>(231.25f, FENROBEXType.REAL4) });
            var records = new FENROBEXRecordsContainer();
            records.AddRecord(new InstantConfigurationRecord(Guid.Empty, configuration));
            records.AddRecord(new BaseDataRecord(Guid.Empty, PQZStatus.OK, times[0], times[1], times[0], times[1], times, values));
            return records;
        }
    }
}
