/*
 * Bundles one task's log entry with its updated, new and old instances, plus an update status and
 * the key of the server they came from.
 */
using System.Collections.Generic;
using FENROBEX.Data;
using FENROBEX.Data.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Schedule.Data
{
    public class TaskInstancesStatus
    {
        /// <summary>
        /// The lists are kept as the references passed in; their setters are private, but callers
        /// can still change their contents and the public Task field.
        /// </summary>
        public TaskInstancesStatus(TaskLogData taskData, List<TaskInstanceStatus> updatedInstances,
            List<TaskInstanceStatus> newInstances, List<TaskInstanceStatus> oldInstances, DataUpdatedStatus status, ServerCompositeKey serverKey)
        {
            this.Task = taskData;
            this.UpdatedInstances = updatedInstances;
            this.NewInstances = newInstances;
            this.OldInstances = oldInstances;
            this.Status = status;
            this.ServerKey = serverKey;
        }

        public List<TaskInstanceStatus> UpdatedInstances { get; private set; }
        public List<TaskInstanceStatus> NewInstances { get; private set; }
        public List<TaskInstanceStatus> OldInstances { get; private set; }

        public TaskLogData Task;

        public DataUpdatedStatus Status { get; set; }

        public ServerCompositeKey ServerKey { get; set; }

       
    };
}
