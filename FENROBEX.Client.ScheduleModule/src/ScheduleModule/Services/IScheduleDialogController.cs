/*
 * Declares the commands the schedule views call on a dialog controller. AddTaskCommand takes a
 * server key and an XML settings string, which the grid behavior fills with one task ID. The other
 * members delete tasks or task results, run tasks, or open a task instance.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Tasks;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.ScheduleModule.Services
{
    public interface IScheduleDialogController
    {
        Action<ServerCompositeKey, string> AddTaskCommand { get; }

        Func<ServerCompositeKey, long, ScheduleTaskViewModel, Action<ScheduleTaskViewModel>, PQZStatus> DeleteTaskResultCommand { get; }
        Func<ServerCompositeKey, IEnumerable<ScheduleTaskViewModel>, Action<ScheduleTaskViewModel>, PQZStatus> DeleteTasksResultCommand { get; }

        PQZStatus DeleteTasksCommand(ServerCompositeKey serverKey, IEnumerable<TaskListData> taskIDs);
        void RunTasksCommand(ServerCompositeKey serverKey, List<TaskListData> list);

        void OpenTaskInstance(ScheduleTaskViewModel taskInstance);
    }

}
