/*
 * A Quartz job reads its TaskID from the job data and passes it, the fire time as PQZDateTime
 * ticks and the next fire time to FENROBEXTaskManager.
 */
using Quartz;
using System;
using System.Text;

namespace FENROBEX.Server.Managers.Tasks
{
    public class QuartzScheduleTask : IJob
    { 
        public QuartzScheduleTask()
        {
        }

        public void Execute(IJobExecutionContext context)
        {
            var id = context.JobDetail.JobDataMap.GetString("TaskID");
            var executionStartTicks = new TelroLor.PQZDateTime(context.FireTimeUtc.Value.DateTime).TicksTelroLor;
            FENROBEXTaskManager.Instance.ExecuteSchedueldTask(id, executionStartTicks, context.NextFireTimeUtc);
        }
    }
}
