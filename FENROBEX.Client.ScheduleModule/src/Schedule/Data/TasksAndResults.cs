/*
 * Carries a server's task list and logged tasks, each as a result-status pair, together with the
 * overall status of fetching them and the key of the server they came from.
 */
using System.Collections.Generic;
using FENROBEX.Data;
using FENROBEX.Data.Tasks;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Schedule.Data
{
    public struct TasksAndResults
    {
        public PQZStatus Status;
        public ServerCompositeKey ServerKey;
        public FENROBEXResultStatusPair<IEnumerable<TaskLogData>> LoggedTasks;
        public FENROBEXResultStatusPair<IEnumerable<TaskListData>> Tasks;

        public TasksAndResults(PQZStatus status, ServerCompositeKey serverKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>> loggedTasks, FENROBEXResultStatusPair<IEnumerable<TaskListData>> tasks)
        {
            this.Status = status;
            this.ServerKey = serverKey;
            this.LoggedTasks = loggedTasks;
            this.Tasks = tasks;
        }

        /// <summary>
        /// Builds a new value on each call with GENERAL_ERROR and the Empty key and pairs, so it
        /// reads as a failed result; default(TasksAndResults) differs, leaving every field at its
        /// type's default.
        /// </summary>
        public static TasksAndResults Empty
        {
            get
            {
                return new TasksAndResults(PQZStatus.GENERAL_ERROR, ServerCompositeKey.Empty, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>.Empty, FENROBEXResultStatusPair<IEnumerable<TaskListData>>.Empty);
            }
        }
    }
}
