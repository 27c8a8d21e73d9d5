using System;
using System.AddIn.Hosting;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using Xunit;

namespace FENROBEX.AddIn.Tests
{
    /// <summary>
    /// The add-in pipeline as FENROBEXAddOnManager drives it: AddInStore over the folders the build fills,
    /// the task add-in FENROBEX.Tasks.ExportCSVTask (Export CSV) activated through the real adapters and contracts.
    /// </summary>
    public class AddInPipelineTests
    {
        // FENROBEXAddOnManager's folders under <BaseCommonAppDataDirectory>, <repo>/bin/FENROBEX in development.
        private static readonly string AddOnsFolder = Path.Combine(RepositoryFolder(), "bin", "FENROBEX", "AddOns");
        private static readonly string PipelineFolder = Path.Combine(AddOnsFolder, "Pipeline");
        private static readonly string TasksFolder = Path.Combine(AddOnsFolder, "Tasks");

        private static ITaskFactory ActivateExportCsv(Func<AddInToken, ITaskFactory> activate)
        {
            Assert.Empty(AddInStore.Update(PipelineFolder));
            AddInStore.UpdateAddIns(TasksFolder);
            AddInToken token = AddInStore.FindAddIns(typeof(ITaskFactory), PipelineFolder, TasksFolder).Single(t => t.Name == "ExportCSV");
            return activate(token);
        }

        [Fact]
        public void TaskAddInIsFoundWithItsQualificationsAndItsCallsReachIt()
        {
            AddInToken token = null;
            ITaskFactory factory = ActivateExportCsv(t => (token = t).Activate<ITaskFactory>(new AddInProcess(Platform.Host), AddInSecurityLevel.FullTrust));

            Assert.Equal("1.0.0.53", token.Version);
            Assert.Equal("ExportCSV", token.QualificationData[AddInSegmentType.AddIn]["AddOnCode"]);
            Assert.Equal("true", token.QualificationData[AddInSegmentType.AddIn]["RunInAnotherProcess"]);
            Assert.Equal("Export", factory.TaskGroup);
            Assert.Equal("CSV", factory.TaskType);

            // The add-in checks the configuration and its status comes back as the host view's.
            ITask task = factory.CreateInstance(Guid.NewGuid(), "csv");
            IOperationStatus status = task.Validate(PQZxmlWriter.WriteParameterAndValueContainer(new ConfigurationParameterAndValueContainer()));
            Assert.Equal(OperationCode.Failed, status.StatusCode);
            Assert.EndsWith(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE.ToString(), status.Description);
        }

        [Fact]
        public void ControllerTellsTheServerWhatToTearDown()
        {
            // BaseWrapper.Dispose unloads AddInController.AppDomain when it is set, else shuts down an
            // add-in process that is not its own.
            AddInController inHostDomain = AddInController.GetAddInController(ActivateExportCsv(t => t.Activate<ITaskFactory>(AppDomain.CurrentDomain)));
            Assert.Null(inHostDomain.AppDomain);
            Assert.True(inHostDomain.AddInEnvironment.Process.IsCurrentProcess);

            AppDomain isolation = AppDomain.CreateDomain("ExportCSVAppDomain");
            try
            {
                AddInController isolated = AddInController.GetAddInController(ActivateExportCsv(t => t.Activate<ITaskFactory>(isolation)));
                Assert.Same(isolation, isolated.AppDomain);
            }
            finally
            {
                AppDomain.Unload(isolation);
            }

            AddInController inProcess = AddInController.GetAddInController(ActivateExportCsv(t => t.Activate<ITaskFactory>(new AddInProcess(Platform.X64), AddInSecurityLevel.FullTrust)));
            Assert.Null(inProcess.AppDomain);
            Assert.True(inProcess.AddInEnvironment.Process.IsCurrentProcess);
            Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, inProcess.AddInEnvironment.Process.ProcessId);
        }

        private static string RepositoryFolder()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }
    }
}
