using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Xunit;
using TaskStatus = FENROBEX.Data.Tasks.Enums.TaskStatus;

namespace FENROBEX.ClientModules.Tests
{
    /// <summary>
    /// The schedule's TaskService hosting the task UI add-ins: the pipeline the build lays
    /// (<repo>/bin/FENROBEX/AddOnsUI/Pipeline: 157's host-side adapters for 059's TaskUIFactory_HostView, 155, 156, 154)
    /// under the client's add-on folder, as FENROBEXClientWorkspace.CustomAddonPath names it.
    /// </summary>
    public class ScheduleTaskServiceTests
    {
        [Fact]
        public void TheClientsTaskUIPipelineFindsNoWizardInAnEmptyAddInsFolder()
        {
            // TaskService's folders under its add-on path: Pipeline (a copy of the server's) and Tasks (the wizards).
            string addOns = Path.Combine(Path.GetTempPath(), "FENROBEX.ClientModules.Tests", Guid.NewGuid().ToString("N"));
            string pipeline = Path.Combine(addOns, "Pipeline");
            string tasks = Path.Combine(addOns, "Tasks");
            CopyFolder(Path.Combine(RepositoryFolder(), "bin", "FENROBEX", "AddOnsUI", "Pipeline"), pipeline);
            Directory.CreateDirectory(tasks);

            AddInStore.Update(pipeline);
            Assert.Empty(AddInStore.UpdateAddIns(tasks));
            Assert.Empty(AddInStore.FindAddIns(typeof(TaskUIFactory_HostView), pipeline, tasks));
        }

        [Fact]
        public void TaskDataSourceReportsNewChangedAndRemovedTasksUnderTheStatusesTheViewsRead()
        {
            var dataSource = new TaskDataSource();
            var first = Task(Guid.NewGuid(), TaskStatus.Waiting);
            var second = Task(Guid.NewGuid(), TaskStatus.Waiting);

            TasksDiffResult? added = dataSource.SetData(null, new[] { first, second });
            Assert.All(added.Value.Tasks, t => Assert.Equal(DataUpdatedStatus.Added, t.Status));
            Assert.Null(dataSource.SetData(null, new[] { first, second }));

            TasksDiffResult? changed = dataSource.SetData(null, new[] { Task(first.TaskID, TaskStatus.Running) });
            Assert.Equal(2, changed.Value.Tasks.Count());
            Assert.Equal(DataUpdatedStatus.Updated, changed.Value.Tasks.Single(t => t.Value.TaskID == first.TaskID).Status);
            Assert.Equal(DataUpdatedStatus.Removed, changed.Value.Tasks.Single(t => t.Value.TaskID == second.TaskID).Status);
            Assert.Equal(TaskStatus.Running, dataSource.GetTasks().Single().TaskStatus);
        }

        private static TaskListData Task(Guid id, TaskStatus status)
        {
            return new TaskListData(id, "Export", status, TaskTriggerType.Schedule, new TaskSelectedComponentsAndTags(new List<FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint>()), "ExportCSV", 0, false, null, null);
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

        /// <summary>A collaborator the test does not use: every call answers the return type's default.</summary>
        private sealed class Fake<T> : RealProxy
        {
            private Fake() : base(typeof(T))
            {
            }

            public static T Create()
            {
                return (T)new Fake<T>().GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
