using System;
using System.AddIn.Hosting;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.AddOn.TaskUI.HostView;
using Xunit;

namespace FENROBEX.TaskUI.Tests
{
    /// <summary>
    /// The task UI add-ins as FENROBEX.Client.ScheduleModule's TaskService takes them from a local server: the server's
    /// AddOnsUI/Pipeline and AddOnsUI/Tasks/&lt;task code&gt; (what the build lays in &lt;repo&gt;/bin/FENROBEX),
    /// copied to the client's folders (Pipeline, Tasks/&lt;code&gt;_&lt;version&gt;), then
    /// AddInStore.Update/UpdateAddIns/FindAddIns for TaskUIFactory_HostView, Activate and Init through the real
    /// adapters (FENROBEX.AddOn.TaskUI.HostSideAdapters, FENROBEX.AddOn.TaskUI.Contracts,
    /// FENROBEX.AddOn.TaskUI.AddInSideAdapters) and add-in views (FENROBEX.AddOn.TaskUI.AddOnView).
    /// </summary>
    public class TaskUIPipelineTests
    {
        private static readonly string ServerFolder = Path.Combine(RepositoryFolder(), "bin", "FENROBEX");

        // The wizards whose add-in class compiles (FENROBEX.Tasks.UnitMaintenanceTaskUI's UnitMaintenance wizard is left out of its build).
        private static readonly string[] Wizards =
        {
            "DataAvailabilityNotification", "ExportBasedOnTemplate", "ExportCSV", "ExportComtrade", "ExportExcel", "ExportPQDIF",
            "ExportPQZ", "Notification", "ReportFaultLocation", "ReportGOST", "ReportGeneric", "ReportIEEE519", "ReportNRS", "ReportPriredor"
        };

        [Fact]
        public void TheClientFindsEachWizardUnderItsServerTaskAddInsCodeAndVersion()
        {
            string pipeline, tasks;
            CopyToClient(out pipeline, out tasks);

            AddInStore.Update(pipeline);
            AddInStore.UpdateAddIns(tasks);
            var wizards = AddInStore.FindAddIns(typeof(TaskUIFactory_HostView), pipeline, tasks);

            Assert.Equal(Wizards.OrderBy(n => n), wizards.Select(t => t.Name).OrderBy(n => n));

            // TaskService asks for the wizard by the code and version of the server's task add-in (token.Name == taskTypeCode
            // && token.Version == version): each wizard must carry those of a task add-in the server loads.
            string serverPipeline = Path.Combine(ServerFolder, "AddOns", "Pipeline");
            string serverTasks = Path.Combine(ServerFolder, "AddOns", "Tasks");
            AddInStore.Update(serverPipeline);
            AddInStore.UpdateAddIns(serverTasks);
            var serverTaskAddIns = AddInStore.FindAddIns(typeof(ITaskFactory), serverPipeline, serverTasks)
                .Select(t => t.Name + " " + t.Version).ToList();
            var unmatched = wizards.Select(t => t.Name + " " + t.Version).Where(w => !serverTaskAddIns.Contains(w)).ToList();
            Assert.True(unmatched.Count == 0, "no server task add-in for: " + string.Join(", ", unmatched));
        }

        [Fact]
        public void AWizardIsActivatedAndInitialisedThroughTheAdaptersAsTaskServiceDoes()
        {
            string pipeline, tasks;
            CopyToClient(out pipeline, out tasks);
            AddInStore.Update(pipeline);
            AddInStore.UpdateAddIns(tasks);

            AddInToken token = AddInStore.FindAddIns(typeof(TaskUIFactory_HostView), pipeline, tasks).Single(t => t.Name == "ReportNRS");
            TaskUIFactory_HostView wizard = token.Activate<TaskUIFactory_HostView>(AddInSecurityLevel.FullTrust, token.Name + "_" + token.Version);
            wizard.Init(null, null);

            Assert.Equal("1.0.0.61", token.Version);
            Assert.Equal("ReportNRS", token.QualificationData[AddInSegmentType.AddIn]["AddOnCode"]);
        }

        /// <summary>TaskService.InitUIPipeline and CopyAddonsFromLocalServer: the pipeline and each wizard's folder.</summary>
        private static void CopyToClient(out string pipeline, out string tasks)
        {
            string client = Path.Combine(Path.GetTempPath(), "FENROBEX.TaskUI.Tests", Guid.NewGuid().ToString("N"));
            pipeline = Path.Combine(client, "Pipeline");
            tasks = Path.Combine(client, "Tasks");
            CopyFolder(Path.Combine(ServerFolder, "AddOnsUI", "Pipeline"), pipeline);
            foreach (string wizard in Directory.GetDirectories(Path.Combine(ServerFolder, "AddOnsUI", "Tasks")))
            {
                CopyFolder(wizard, Path.Combine(tasks, Path.GetFileName(wizard) + "_1"));
            }
        }

        private static void CopyFolder(string source, string target)
        {
            foreach (string directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(directory.Replace(source, target));
            }
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(source, target), true);
            }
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
