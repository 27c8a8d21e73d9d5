/*
 * Declares two callback shapes: one removes tasks by ID on a server; the other receives a server's
 * logged tasks and task list, each paired with a status.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Tasks;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Schedule.Delegates
{
    public delegate void DeleteTasksDalegate(ServerCompositeKey serverKey, IEnumerable<Guid> tasks);
    public delegate void GetTasksCallbakForServer(PQZStatus status, ServerCompositeKey serverKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>> loggedTasks, FENROBEXResultStatusPair<IEnumerable<TaskListData>> tasks);

}
