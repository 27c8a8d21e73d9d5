using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.PQZxml;
using Xunit;

namespace FENROBEX.Reports.Tests
{
    /// <summary>
    /// Each report add-in run through the pipeline over a week of a component's 10-minute voltages, four inside the
    /// 207..253 V limits and one (260 V) above: the task takes the compliance the server computed and the measurements for
    /// its charts, and its PDF shows the figures.
    /// </summary>
    public class ReportTaskTests
    {
        [Theory]
        [InlineData("ReportNRS", "NRS")]
        [InlineData("ReportEN50160", "EN50160")]
        [InlineData("ReportIEEE519", "IEEE519")]
        [InlineData("ReportGOST", "GOST")]
        [InlineData("ReportBelarusGOST", "BelarusGOST")]
        [InlineData("ReportGeneric", "Generic")]
        public void ReportShowsTheComplianceOfTheMeasurementsAndIsWritten(string addIn, string reportFormat)
        {
            var server = new ComplianceServer { Measurements = new[] { 230f, 231f, 229f, 232f, 260f } };
            var host = new ReportTaskHost { Answer = server.Answer };

            string report = host.Run(host.Activate(addIn), Configuration(server, reportFormat)).Single();

            Assert.Equal(TaskStateCode.FinishedSuccessfully, host.FinalState.StateCode);
            Assert.StartsWith("%PDF", File.ReadAllText(report));
            // Its limit, the highest value measured and the share of the week inside the limits.
            Assert.Equal(new[] { "253", "260", "Fail (80%)" }, ReportTaskHost.PdfTexts(report).SkipWhile(t => t != "253").Take(3));
            // The voltage of the component's feeder over the week, asked for the report's chart.
            GetBaseDataRecord data = host.Requests.OfType<GetBaseDataRecord>().Single();
            Assert.Equal(server.Component, data.ObjectID);
            Assert.Equal(new[] { ComplianceServer.Start.TicksTelroLor, ComplianceServer.End.TicksTelroLor }, new[] { data.StartTime, data.EndTime });
            Assert.All(data.Parameters, p => Assert.Equal(PhaseMeasurementEnum.UV1N, ((NetworkFeederMeasurementParameter)p).Phase));
        }

        [Fact]
        public void FailRowRuleIsKeptUnderTheResultRule()
        {
            Type type = typeof(FENROBEX.CommonReport.StyleTypeEnum).Assembly.GetType("FENROBEX.CommonReport.FormatRuleCollection");
            object rules = Activator.CreateInstance(type);
            type.GetMethod("AddRuleType").Invoke(rules, null);

            var map = (System.Collections.IDictionary)type.GetProperty("RuleTypeToRuleFormatMap").GetValue(rules);
            Assert.Equal("ResultRule", map.Keys.Cast<object>().Single().ToString());
            object rule = map.Values.Cast<object>().Single();
            Assert.Equal("[Pass(100%)] = 0", rule.GetType().GetProperty("Condition").GetValue(rule));
        }

        [Fact]
        public void PeriodWithoutDataGivesTheNoDataReport()
        {
            var server = new ComplianceServer { Measurements = new float[0] };
            var host = new ReportTaskHost { Answer = server.Answer };

            string report = host.Run(host.Activate("ReportNRS"), Configuration(server, "NRS")).Single();

            Assert.Equal(TaskStateCode.FinishedSuccessfully, host.FinalState.StateCode);
            List<string> texts = ReportTaskHost.PdfTexts(report);
            Assert.Equal("0%", texts[texts.IndexOf("Availability:") + 1]);
            Assert.Contains("Warning! There is no data at all in requested report time range.", texts);
            Assert.Empty(host.Requests.OfType<GetBaseDataRecord>());
        }

        [Fact]
        public void PriredorReportComparesThePreProductionAndProductionPeriods()
        {
            var server = new ComplianceServer { Measurements = new[] { 230f, 231f, 229f, 232f, 260f }, ComplianceName = "Priredor", TwoPeriods = true };
            var host = new ReportTaskHost { Answer = server.Answer };

            string report = host.Run(host.Activate("ReportPriredor"), PriredorConfiguration(server)).Single();

            Assert.Equal(TaskStateCode.FinishedSuccessfully, host.FinalState.StateCode);
            // The chapter's result, and the highest value of the production period against its limit.
            List<string> texts = ReportTaskHost.PdfTexts(report);
            Assert.Equal(new[] { "Voltage variation", "Fail" }, texts.SkipWhile(t => t != "Result").Skip(1).Take(2));
            Assert.Equal(new[] { "Prod", "P100", "260", "GPS Limits", "253" }, texts.SkipWhile(t => t != "Prod").Take(5));
            // The voltage of both periods, asked for the report's charts.
            Assert.Equal(2, host.Requests.OfType<GetBaseDataRecord>().Count());
        }

        [Fact]
        public void PriredorReportOnEventsFailsAsNotPeriodic()
        {
            var server = new ComplianceServer { Measurements = new[] { 230f, 231f, 229f, 232f, 260f }, ComplianceName = "Priredor", TwoPeriods = true };
            var host = new ReportTaskHost { Answer = server.Answer };
            var configuration = PriredorConfiguration(server);
            // The wizard's events-only records type, with its events and margins.
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskInDataRecordsType, (byte)ExportDataRecordsType.EventsOnly);
            var events = new ConfigurationParameterAndValueContainer();
            events.AddParamWithValue(StandardConfigurationEnum.Events, EventXMLUtility.WriteEvents(new[] { EventClass.EVENT_CLASSIFICATION_DIP }, false));
            events.AddParamWithValue(StandardConfigurationEnum.PreMargin, 0L);
            events.AddParamWithValue(StandardConfigurationEnum.PostMargin, 0L);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskInExportDataConfigurationsXmlRequest, PQZxmlWriter.WriteParameterAndValueContainer(events));

            Assert.Empty(host.Run(host.Activate("ReportPriredor"), configuration));

            Assert.Equal(TaskStateCode.Error, host.FinalState.StateCode);
            Assert.Equal("Task is not periodic.", host.FinalState.Description);
        }

        /// <summary>The pre-production and the production periods: the same week of the component's feeder 1.</summary>
        private static ConfigurationParameterAndValueContainer PriredorConfiguration(ComplianceServer server)
        {
            var configuration = Configuration(server, "Priredor");
            foreach (var time in new[] { CustomConfigurationEnum.COMPLIANCE_EVENT_START_TIME, CustomConfigurationEnum.COMPLIANCE_EVALUATION_START_TIME })
                configuration.AddParamWithValue(new CustomConfiguration(time, FENROBEXType.PQZTIME), ComplianceServer.Start);
            foreach (var time in new[] { CustomConfigurationEnum.COMPLIANCE_EVENT_END_TIME, CustomConfigurationEnum.COMPLIANCE_EVALUATION_END_TIME })
                configuration.AddParamWithValue(new CustomConfiguration(time, FENROBEXType.PQZTIME), ComplianceServer.End);
            foreach (var component in new[] { CustomConfigurationEnum.PRIREDOR_COMPLIANCE_PREPROD_COMPONENT_ID, CustomConfigurationEnum.PRIREDOR_COMPLIANCE_PROD_COMPONENT_ID })
                configuration.AddParamWithValue(new CustomConfiguration(component, FENROBEXType.STRING), server.Component + "#1");
            return configuration;
        }

        private static ConfigurationParameterAndValueContainer Configuration(ComplianceServer server, string reportFormat)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, FENROBEXTriggerUtility.GetXMLString(
                new FENROBEXImmediateTrigger(true, ComplianceServer.Start.TicksTelroLor, ComplianceServer.Start.TicksTelroLor, ComplianceServer.End.TicksTelroLor)));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, TaskXMLUtility.WriteTaskComponentsAndTags(
                new TaskSelectedComponentsAndTags(new List<ConfigurationParametersAndValuesContainer>(), new[] { new ComponentMeasurementPoint(server.Component, 1) }, (SortedTagMap)null), true));
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskInDataRecordsType, (byte)ExportDataRecordsType.PeriodOnly);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N")));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, "en-US");
            configuration.AddParamWithValue(StandardConfigurationEnum.STR_DEFINITIONS_CONTAINER_XML, reportFormat);
            return configuration;
        }
    }
}
