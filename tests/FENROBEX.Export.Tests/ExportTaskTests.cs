using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.ComtradeEngine;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.Tests;
using TelroLor;
using Xunit;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Export.Tests
{
    /// <summary>
    /// Each export task add-in as the server runs it: found and activated through the pipeline, given the task
    /// configuration the wizard writes, asking the server (the host's binary callback) for a small component's
    /// configuration and measurements, and writing its file.
    /// </summary>
    public class ExportTaskTests
    {
        private static readonly Guid Component = new Guid("5d1c7a4e-39a4-4c8f-9d53-0b7d8f1c2a61");
        private static readonly PQZDateTime Start = new PQZDateTime(2024, 1, 2, 3, 0, 0);
        private static readonly ChannelMeasurementParameter Rms = new ChannelMeasurementParameter(1, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B10MIN, QuantityEnum.QAVG, AvgCalculationType.RMS);

        [Fact]
        public void ExcelTaskWritesTheMeasurementsIntoItsWorkbook()
        {
            string file = RunTask("ExportExcel", PeriodicConfiguration()).Single();
            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                var sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == "Low_resolution_10_Minutes");
                var rows = ((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.CellValue.Text).ToArray()).ToList();
                Assert.Equal(new[] { "Date and Time", "RMS, 10 Minutes,Channel 1, Average [V]" }, rows[0]);
                Assert.Equal(new[] { "02/01/2024 03:00:00.000000", "230.5" }, rows[1]);
                Assert.Equal(new[] { "02/01/2024 03:10:00.000000", "231.25" }, rows[2]);
            }
        }

        [Theory]
        [InlineData("ExportCSV", "FENROBEX.Tasks.ExportCSVMessages", "ExportCSV", "ExportCSVTask_CannotCreateSheetWithoutParameters")]
        [InlineData("ExportExcel", "FENROBEX.Tasks.ExportExcelMessages", "ExportExcel", "ExportExcelTask_ExcelTaskState_CreatingExcelFiles")]
        [InlineData("ExportPQZ", "FENROBEX.Tasks.ExportPQZMessages", "ExportPQZ", "ExportPQZ_ExportDataOptions_SaveFilePerDay")]
        [InlineData("ExportPQDIF", "FENROBEX.Tasks.ExportPQDIFTask", "ExportPQDIF", "FENROBEX.Tasks.ExportPQDIFTask_ExportPQDIFTask_TaskExecutionSummary")]
        [InlineData("ExportComtrade", "FENROBEX.Tasks.ExportComtradeMessages", "ExportComtrade", "FENROBEX.Tasks.ExportComtradeTask_ExportComtradeTask_RecordTriggerNotSupported")]
        [InlineData("ReportGeneric", "FENROBEX.Tasks.ExportGenericMessages", "FENROBEXGenericReport", "FENROBEX.Tasks.ExportGenericTask_ExportGenericTask_NoDataAndConfig")]
        public void TaskMessagesShipInTheAddInFolder(string addOnCode, string assembly, string resource, string key)
        {
            // As BaseTask loads the task's default language: the messages assembly beside the task, its embedded XML by name.
            var messages = FENROBEX.Translator.TranslateUtils.LoadDefaultLanguage(Path.Combine(TaskHost.AddOnsFolder, "Tasks", addOnCode, assembly + ".dll"),
                assembly + ".Messages." + resource + ".xml", Path.Combine(TaskHost.AddOnsFolder, "Tasks", addOnCode, "FENROBEX.CommonMessages.dll"), "FENROBEX.CommonMessages.Messages.FENROBEXCommonMessages.xml");
            Assert.Contains(key, messages.Keys);
        }

        [Fact]
        public void TaskWithoutSelectedComponentsFailsWithoutOutputs()
        {
            List<string> states = Run("ExportExcel", PeriodicConfiguration(new ComponentMeasurementPoint[0]), Answer, out List<string> outputs);
            Assert.Empty(outputs);
            Assert.Contains("FinishedWithErrors: Fail to parse configuration: Error while creating files.", states);
            Assert.Equal("FinishedWithErrors: Task finished with errors", states.Last());
        }

        [Fact]
        public void CsvTaskWritesTheMeasurementsAsRows()
        {
            var configuration = PeriodicConfiguration();
            configuration.AddParamWithValue("USE_ISO8601", FENROBEXType.BOOL, true);
            string file = RunTask("ExportCSV", configuration).Single(f => f.Contains("Low resolution parameters 10 Minutes"));
            Assert.Equal(new[] { "Date and Time,RMS Channel 1 Average", "2024-01-02T03:00:00.0000000Z,230.5", "2024-01-02T03:10:00.0000000Z,231.25" }, File.ReadAllLines(file));
        }

        [Fact]
        public void CsvTaskAsksForCycleValuesBySectionsOfTheComponentsFrequency()
        {
            // Half an hour of channel 1's cycle values, of a component that the server says runs at 60 Hz.
            var cycle = new ChannelMeasurementParameter(1, Group.RMS, new SyncInterval(IntervalSynchronized.ISCYC), CalculationBase.BCYC, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var configuration = PeriodicConfiguration(Start, Start + PQZTimeSpan.FromMinutes(30), new HashSet<MeasurementParameterBase>(), new ComponentMeasurementPoint(Component, 0));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskResolutionParameters(new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>(), false));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskResolutionParameters(
                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> { { ResolutionTypeData.Cycle, new HashSet<MeasurementParameterBase> { cycle } } }, false));
            var requests = new List<GetBaseDataRecord>();
            RunTask("ExportCSV", configuration, request =>
            {
                if (request is GetBaseDataRecord get)
                {
                    // One value a second into each section.
                    requests.Add(get);
                    var time = new PQZDateTime(get.StartTime) + PQZTimeSpan.FromSeconds(1);
                    var values = new MeasurementParameterAndValuesContainer();
                    values.Add(get.Parameters.Single(), new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4) });
                    return new BaseDataRecord(get.ObjectID, PQZStatus.OK, time, time, time, time, new List<PQZDateTime> { time }, values);
                }
                var answer = Answer(request);
                (answer as InstantConfigurationRecord)?.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, 60.0);
                return answer;
            });

            // The sections are sized by the component's 60 Hz: 750 s (widened by 50 ms on either side); at 50 Hz, 900 s.
            Assert.Equal(750.1, Math.Round(PQZTimeSpan.FromPQZTicks(requests[0].EndTime - requests[0].StartTime).TotalSeconds, 1));
        }

        [Fact]
        public void PqzTaskWritesTheConfigurationAndTheMeasurementsAsRecords()
        {
            var configuration = PeriodicConfiguration();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_BINARY_DATA, false);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_DATA, false);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA, false);
            string file = RunTask("ExportPQZ", configuration).Single();
            // Read as the server's file process reads a PQZ file, record by record.
            var records = new List<FENROBEXRecordBase>();
            using (var reader = new PQZBinaryReader(File.OpenRead(file), null, true))
            {
                while (!reader.IsEof)
                {
                    Assert.Equal(RecordCode.Success, reader.GetNextRecord(out FENROBEXRecordBase record).Status);
                    records.Add(record);
                }
            }
            Assert.Equal(2, records.Count);
            Assert.IsType<BaseConfigurationRecord>(records[0]);
            var values = Assert.IsType<BaseDataRecord>(records[1]).MeasurementContainer.GetAllMeasurementsParameterAndValues().Single();
            Assert.Equal(Rms.ToString(), values.MeasurementParameter.ToString());
            Assert.Equal(new[] { 230.5f, 231.25f }, values.GetBaseDataValue<float>().Select(v => v.Value));
        }

        [Fact]
        public void PqdifTaskWritesTheMeasurementsAsRecords()
        {
            // The PQDIF engine names a channel's quantity after its phase: channel 1 measures V1N.
            var mapping = Mapping();
            mapping.ChannelToPhaseMapping[1] = new PhaseSortedByTimes();
            mapping.ChannelToPhaseMapping[1].Add(new PhaseAndTimes(PhaseMeasurementEnum.UV1N, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor));
            string file = RunTask("ExportPQDIF", PeriodicConfiguration(), request => request is GetBaseConfigurationRecord get ? MappingRecord(get, mapping) : Answer(request)).Single();

            // Read back by the PQDIF engine that the server's PQDIF converter uses.
            FENROBEXRecordsContainer records;
            using (var stream = File.OpenRead(file))
                records = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(stream, out List<string> log);
            var values = records.GetRecords().OfType<BaseDataRecord>().Single().MeasurementContainer.GetAllMeasurementsParameterAndValues().Single();
            Assert.Equal(new[] { 230.5f, 231.25f }, values.GetBaseDataValue<float>().Select(v => v.Value));
        }

        [Fact]
        public void ComtradeTaskWritesTheWaveformChannels()
        {
            var configuration = ComtradeConfiguration(out BaseDataRecord data, out Func<FENROBEXRecordBase, FENROBEXRecordBase> device);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE, 1600);
            var files = RunTask("ExportComtrade", configuration, device);

            // The pair reads back as the device's three channels.
            string cfg = files.Single(f => f.EndsWith(".cfg")), dat = files.Single(f => f.EndsWith(".dat"));
            Assert.Equal(new[] { "3,3A,0D" }, File.ReadAllLines(cfg).Skip(1).Take(1));
            var back = new FENROBEXComtradeEngine().CreateRecordsFromCOMTRADEConfAndData(File.OpenRead(cfg), File.OpenRead(dat), out List<string> log).GetRecords().OfType<BaseDataRecord>().Single();
            List<float[]> channels = Waveforms(back), original = Waveforms(data);
            Assert.Equal(3, channels.Count);
            for (int channel = 0; channel < 3; channel++)
            {
                Assert.Equal(320, channels[channel].Length);
                Assert.InRange(channels[channel][8] - original[channel][8], -0.1f, 0.1f);
            }
            Assert.InRange(channels[0][8], 324.9f, 325.1f);
        }

        [Fact]
        public void ComtradeTaskRunOnlyOnStartEventsExportsAStartEvent()
        {
            // The wizard's event trigger, set to run only on start events, fired by a start event (no end yet) of the component.
            var configuration = ComtradeConfiguration(out BaseDataRecord data, out Func<FENROBEXRecordBase, FENROBEXRecordBase> device);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.EventBase);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, FENROBEXTriggerUtility.GetXMLString(
                new FENROBEXEventTrigger(new List<EventClass> { EventClass.EVENT_CLASSIFICATION_DIP }, new List<Tuple<EventClass, uint>>(), 0, 0)));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, (byte)StartEventTriggerType.Start);
            configuration.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, 42L);
            configuration.AddParamWithValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, Component.ToString());
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, data.StartTime);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, PQZDateTime.MaxValue);
            configuration.AddParamWithValue(StandardConfigurationEnum.EventsParamsList, configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS));
            var dip = new PQEvent(data.StartTime, PQZDateTime.MaxValue, PQZTimeSpan.Zero, EventClass.EVENT_CLASSIFICATION_DIP,
                1, 0, 7, 180f, 20f, new int[0], new uint[0], new uint[0], new EventPhases(), "", 0, 42, Component);

            var files = RunTask("ExportComtrade", configuration, request => request is GetEventsRecord get ? new EventsRecord(get.ObjectID, PQZStatus.OK, data.StartTime.TicksTelroLor,
                data.StartTime.TicksTelroLor, EventRequestTypeEnum.AllEvents, 1, new EventsContainer(new List<EventBase> { dip })) : device(request));

            Assert.Equal(new[] { ".cfg", ".dat" }, files.Select(Path.GetExtension).OrderBy(e => e));
        }

        /// <summary>
        /// The device's records as the server holds them after importing its COMTRADE record (three phase voltages on
        /// virtual channels 1-3, physical 33-35, 10 cycles at 1600 samples per second), the server's answers with them,
        /// and a run over the record's time on its three waveforms.
        /// </summary>
        private static ConfigurationParameterAndValueContainer ComtradeConfiguration(out BaseDataRecord data, out Func<FENROBEXRecordBase, FENROBEXRecordBase> answer)
        {
            var device = new FENROBEXComtradeEngine().CreateRecordsFromCOMTRADEConfAndData(Ascii(Cfg), Ascii(Dat()), out List<string> log).GetRecords();
            data = device.OfType<BaseDataRecord>().Single();
            foreach (var conf in device.OfType<BaseConfigurationRecord>().Single().TimeToConfigurationContainerDictionary.Values)
            {
                conf.AddParamWithValue(StandardConfigurationEnum.STD_PQZ_A2D_NORM_FACTOR, 2u);
                for (uint physical = 33; physical <= 35; physical++)
                    conf.Add(new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_DC_OFFSET, FENROBEXType.REAL4, physical), new FENROBEXValue<float>(0f, FENROBEXType.REAL4));
            }
            var mapping = new SystemElectricalMappingByTime();
            for (uint virtualChannel = 1; virtualChannel <= 3; virtualChannel++)
            {
                var physicals = new ChannelMappingSortedByTime();
                physicals.AddPhysicalChannel(StandardConfigurationEnum.STD_VIR_ID_A, 32 + virtualChannel, data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor);
                physicals.AddFactor(StandardConfigurationEnum.STD_VIR_COEF_A, 1, data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor);
                mapping.AddVirtualToPhysical(virtualChannel, physicals);
            }
            var waveforms = new HashSet<MeasurementParameterBase>(new[] { PhaseMeasurementEnum.UV1N, PhaseMeasurementEnum.UV2N, PhaseMeasurementEnum.UV3N }.Select(phase =>
                new NetworkFeederMeasurementParameter(0, 1, 1, phase, Group.WAVE, new SyncInterval(IntervalSynchronized.ISCYC), CalculationBase.BCYC, QuantityEnum.QSAMPLE, AvgCalculationType.RMS)));

            BaseDataRecord record = data;
            answer = request =>
                request is GetBaseConfigurationRecord get && get.Parameters.OfType<StandardConfiguration>().Any(p => p.ParameterEnum == StandardConfigurationEnum.SystemElectricalMappingMessage) ? MappingRecord(get, mapping)
                : request is GetBaseConfigurationRecord ? device.OfType<BaseConfigurationRecord>().Single()
                : request is GetBasePQZRecord ? device.OfType<BasePQZRecord>().Single()
                : request is GetBaseDataRecord ? record : Answer(request);
            return PeriodicConfiguration(data.StartTime, data.EndTime, waveforms, new ComponentMeasurementPoint(Component, 0));
        }

        [Fact]
        public void ComtradeChannelCountTakesInTheRequestedDigitalChannels()
        {
            // A configuration of one voltage channel and a map with digital input 9; the export asks for both.
            var conf = new ConfigurationParameterAndValueContainer();
            conf.Add(new ChannelConfiguration(StandardConfigurationEnum.STD_TAG, FENROBEXType.INT1, 1), new FENROBEXValue<byte>((byte)TagConfigEnum.V1N, FENROBEXType.INT1));
            var record = new BaseConfigurationRecord(Component, Start, Start + PQZTimeSpan.FromHours(1), new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> { { Start, conf } });
            var mapping = new SystemElectricalMappingByTime();
            mapping.ChannelTypeMapping[9] = new ChannelTypesSortedByTime();
            mapping.ChannelTypeMapping[9].Add(new ChannelTypeAndTimes(ChannelTypeEnum.DigitalInput, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor));
            Type type = typeof(FENROBEXComtradeEngine).Assembly.GetType("FENROBEX.ComtradeEngine.COMTRADEParsedConfAndData");
            object data = Activator.CreateInstance(type);
            ((List<ComtradeSignalsTags>)type.GetProperty("RequestedSignalsTags").GetValue(data)).Add(ComtradeSignalsTags.UL1E);
            ((List<uint>)type.GetProperty("RequestedDigitalChannels").GetValue(data)).Add(9);

            var args = new object[] { record, mapping, data };
            typeof(FENROBEXComtradeEngine).GetMethod("ConvertPQZConfRecToComtradeConf", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new FENROBEXComtradeEngine(), args);
            Assert.Equal(1, type.GetProperty("NumberOfAnalogueChannels").GetValue(args[2]));
            Assert.Equal(1, type.GetProperty("NumberOfDigitalChannels").GetValue(args[2]));
            Assert.Equal(2, type.GetProperty("NumberOfChannels").GetValue(args[2]));
        }

        private static List<string> RunTask(string addOnCode, ConfigurationParameterAndValueContainer configuration, Func<FENROBEXRecordBase, FENROBEXRecordBase> answer = null)
        {
            List<string> states = Run(addOnCode, configuration, answer ?? Answer, out List<string> outputs);
            Assert.True(states.Last().StartsWith(TaskStateCode.FinishedSuccessfully + ":"), string.Join("\n", states));
            return outputs;
        }

        /// <summary>Runs the task as the server's task manager does; the states it reported, as "code: description".</summary>
        private static List<string> Run(string addOnCode, ConfigurationParameterAndValueContainer configuration, Func<FENROBEXRecordBase, FENROBEXRecordBase> answer, out List<string> outputs)
        {
            var host = new TaskHost { Answer = answer };
            ITask task = host.Create(addOnCode);
            host.Run(task, configuration);
            outputs = task.GetOutput().Select(o => o.FullPath).ToList();
            return host.States.Select(s => s.StateCode + ": " + s.Description).ToList();
        }

        /// <summary>The Export Data wizard's configuration of a run on one hour of the component's 10 minute RMS values.</summary>
        private static ConfigurationParameterAndValueContainer PeriodicConfiguration(ComponentMeasurementPoint[] components = null) =>
            PeriodicConfiguration(Start, Start + PQZTimeSpan.FromHours(1), new HashSet<MeasurementParameterBase>(), components ?? new[] { new ComponentMeasurementPoint(Component, 0) });

        private static ConfigurationParameterAndValueContainer PeriodicConfiguration(PQZDateTime start, PQZDateTime end, HashSet<MeasurementParameterBase> waveforms, params ComponentMeasurementPoint[] components)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, folder);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML,
                FENROBEXTriggerUtility.GetXMLString(new FENROBEXImmediateTrigger(true, 0, start.TicksTelroLor, end.TicksTelroLor)));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS,
                TaskXMLUtility.WriteTaskComponentsAndTags(new TaskSelectedComponentsAndTags(components), false));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, (byte)0);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, (byte)0);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, "/");
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, ":");
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE, (byte)ExportDataRecordsType.PeriodicOnly);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskResolutionParameters(
                new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> { { ResolutionTypeData.TenMinutes, new HashSet<MeasurementParameterBase> { Rms } } }, false));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskResolutionParameters(new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>(), false));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskParameters(waveforms, false));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED, (byte)ResolutionTypeData.SamplePerCycle64);
            var eventLog = new ConfigurationParameterAndValueContainer();
            eventLog.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, EventXMLUtility.WriteEvents(new EventClass[0], false));
            eventLog.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogPreEventMargin, 0L);
            eventLog.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogPostEventMargin, 0L);
            configuration.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventLogParameters, PQZxmlWriter.WriteParameterAndValueContainer(eventLog));
            return configuration;
        }

        private static FENROBEXRecordBase Answer(FENROBEXRecordBase request)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_NAME, "Feeder A");
            configuration.AddParamWithValue(StandardConfigurationEnum.PARAMETERS_NOT_CALCULATED_BY_SERVER, new ListValuesContainer<string>(new[] { Rms.ToString() }));
            switch (request)
            {
                case GetBaseConfigurationRecord get:
                    return MappingRecord(get, Mapping());
                case GetBaseDataRecord get:
                    var times = new List<PQZDateTime> { Start, Start + PQZTimeSpan.FromMinutes(10) };
                    var values = new MeasurementParameterAndValuesContainer();
                    values.Add(Rms, new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4), new BaseDataValue<float>(231.25f, FENROBEXType.REAL4) });
                    return new BaseDataRecord(get.ObjectID, PQZStatus.OK, times[0], times[1], times[0], times[1], times, values);
                case GetInstantConfigurationRecord get:
                    return new InstantConfigurationRecord(get.ObjectID, configuration);
                default:
                    return new ErrorRecord(request.ObjectID, PQZStatus.REQUESTED_OPERATION_FAILED);
            }
        }

        private static BaseConfigurationRecord MappingRecord(GetBaseConfigurationRecord request, SystemElectricalMappingByTime mapping)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.SystemElectricalMappingMessage, XMLSystemElectricalMappingUtils.WriteToXMLString(mapping, false));
            return new BaseConfigurationRecord(request.ObjectID, request.StartTime, request.EndTime, new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> { { request.StartTime, configuration } });
        }

        // A COMTRADE record of three 325 V peak phases, 10 cycles of 50 Hz at 1600 samples per second.
        private const string Cfg = "STATION,REC1,1999\r\n3,3A,0D\r\n1,VA,A,,V,0.5,0,0,-32767,32767,1,1,P\r\n2,VB,B,,V,0.5,0,0,-32767,32767,1,1,P\r\n" +
            "3,VC,C,,V,0.5,0,0,-32767,32767,1,1,P\r\n50\r\n1\r\n1600,320\r\n01/01/2020,10:00:00.000000\r\n01/01/2020,10:00:00.000000\r\nASCII\r\n1\r\n";

        private static string Dat() => string.Concat(Enumerable.Range(0, 320).Select(i => (i + 1) + "," + i * 625 +
            string.Concat(Enumerable.Range(0, 3).Select(phase => "," + (int)Math.Round(650 * Math.Sin(2 * Math.PI * i / 32 - phase * 2 * Math.PI / 3)))) + "\r\n"));

        private static List<float[]> Waveforms(BaseDataRecord record) => record.MeasurementContainer.GetAllMeasurementsParameterAndValues()
            .Where(p => p.MeasurementParameter.ToString().StartsWith("STD_WAVE")).Select(p => p.GetBaseDataValue<float>().Select(v => v.Value).ToArray()).ToList();

        private static MemoryStream Ascii(string text) => new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text));

        /// <summary>The component's electrical map: channel 1 measures voltage.</summary>
        private static SystemElectricalMappingByTime Mapping()
        {
            var voltage = new ChannelTypesSortedByTime();
            voltage.Add(new ChannelTypeAndTimes(ChannelTypeEnum.ElectricalVoltage, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor));
            var mapping = new SystemElectricalMappingByTime();
            mapping.ChannelTypeMapping[1] = voltage;
            return mapping;
        }
    }
}
