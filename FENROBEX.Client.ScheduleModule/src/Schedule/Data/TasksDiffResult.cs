/*
 * Holds two sequences: task-list entries wrapped with an update status, and task-instance
 * statuses.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Tasks;
using System.Collections.Generic;

namespace FENROBEX.Client.Schedule.Data
{
    public struct TasksDiffResult
    {
        public IEnumerable<ValueUpdatedStatusContainer<TaskListData>> Tasks;
        public IEnumerable<TaskInstancesStatus> LogTasks;
    }
}
