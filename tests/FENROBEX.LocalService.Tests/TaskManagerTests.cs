using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.PQZxml;
using TelroLor;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    // A task added to the started local server as the client adds one (AddNewReport in the master admin's session) and
    // run by the server's task manager through the add-in it loaded from bin/FENROBEX/AddOns: the PQZ export (its
    // Validate only reads the XML) of no component, whose run ends with the add-in's error, kept as the task's last result,
    // and of a meter, whose run writes a file.
    // In LocalServerTests, whose tests don't run side by side (one local server at a time).
    public partial class LocalServerTests
    {
        [Fact]
        public void AnImmediateTaskAddedByTheClientIsValidatedAndRunByTheServer()
        {
            using (var local = new LocalServer(DataBaseType.SQLite))
            {
                Guid session = local.LogIn();
                var configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N")));
                var (status, id) = RunImmediatePQZExport(local, session, configuration, 0, 0);
                Assert.Equal("Fail to parse configuration : Error while creating files.", status.LastInstance.StatusMessage);
                // The schedule module's compliances of the task (TaskGuid a string, as FENROBEX.Data types it):
                // answered OK.
                local.Send(session, OperationType.GetWorkOrderCompliances, id);
            }
        }

        // The last hour's periodic records of a meter added by name: the file the export writes carries the meter's name
        // (FENROBEX.CommonTask asks the component's name as STD_NAME, what the server stores).
        [Fact]
        public void AnImmediateExportOfAMeterWritesAFileNamedAfterTheMeter()
        {
            using (var local = new LocalServer(DataBaseType.SQLite))
            {
                Guid session = local.LogIn();
                Guid meter = local.AddG4Meter(session, "Feeder A", 80);
                string output = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
                var configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, output);
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE, (byte)ExportDataRecordsType.PeriodicOnly);
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS, TaskXMLUtility.WriteTaskResolutionParameters(new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>(), false));
                try
                {
                    PQZDateTime now = PQZDateTime.UtcNowTelroLor;
                    var (status, _) = RunImmediatePQZExport(local, session, configuration, (now - PQZTimeSpan.FromHours(1)).TicksTelroLor, now.TicksTelroLor, new ComponentMeasurementPoint(meter, 0));
                    string file = Directory.Exists(output) ? Directory.GetFiles(output, "*.pqz", SearchOption.AllDirectories).SingleOrDefault() : null;
                    Assert.True(file != null, status.LastInstance.StatusMessage);
                    Assert.Contains("_COMP_Feeder A_", Path.GetFileName(file));
                }
                finally
                {
                    if (Directory.Exists(output))
                        Directory.Delete(output, true);
                }
            }
        }

        // An immediate PQZ export of the components over [start, end], added in the session as the client adds one
        // (AddNewReport) and run by the server's task manager: its last result and its TaskGuid.
        private static (TaskListData, ConfigurationParameterAndValueContainer) RunImmediatePQZExport(LocalServer local, Guid session, ConfigurationParameterAndValueContainer configuration, long start, long end, params ComponentMeasurementPoint[] points)
        {
            string trigger = FENROBEXTriggerUtility.GetXMLString(new FENROBEXImmediateTrigger(true, 0, start, end));
            string components = TaskXMLUtility.WriteTaskComponentsAndTags(new TaskSelectedComponentsAndTags(points), false);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, trigger);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, components);
            var task = new ConfigurationParameterAndValueContainer();
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, "Export PQZ");
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CODE, "ExportPQZ");
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, "1.0.0.0");
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TYPE, "ExportPQZ");
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS, trigger);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, components);
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, TaskXMLUtility.WriteTaskRequiredNotifications(new TaskRequiredNotifications(false), true));
            task.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, PQZxmlWriter.WriteParameterAndValueContainer(configuration, false, false, null));
            var id = new ConfigurationParameterAndValueContainer();
            id.AddParamWithValue(StandardConfigurationEnum.TaskGuid, local.Send(session, OperationType.AddNewReport, task).GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_ID));

            TaskListData status = null;
            for (int i = 0; i < 40 && status?.LastInstance == null; i++, Thread.Sleep(500))
                status = TaskXMLUtility.ReadXMLToTaskListStatus(local.Send(session, OperationType.GetReport, id).GetConfigurationValue<string>(StandardConfigurationEnum.CSA_TASKS_LIST)).Single();
            Assert.True(status.LastInstance != null, "no result, status " + status.TaskStatus);
            return (status, id);
        }
    }
}
