using System;

namespace FENROBEX.Server.Common.Parallel
{
    /// <summary>
    /// Creates PQTasks and starts them on a PQTaskScheduler.
    /// </summary>
    public class PQTaskFactory
    {
        public PQTask StartNew(Action<Object> Action, Object State, PQTaskScheduler Scheduler, int Priority)
        {
            PQTask task = new PQTask(Action, State, Priority);
            task.Start(Scheduler);
            return task;
        }
    }
}
