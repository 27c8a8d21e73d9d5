using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using Xunit;
using TaskStatus = FENROBEX.Data.Tasks.Enums.TaskStatus;

namespace FENROBEX.ClientModules.Tests
{
    /// <summary>
    /// The schedule module's task list (FENROBEX.Client.ScheduleModule's TaskDataSource), as TaskService fills it from
    /// the server's answers. Its task UI add-ins through the pipeline: tests/FENROBEX.TaskUI.Tests.
    /// </summary>
    public class ScheduleTaskServiceTests
    {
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
    }
}
