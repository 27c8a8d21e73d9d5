/*
 * Holds constant strings giving the task's version and report type.
 */
namespace FENROBEX.Tasks.ExportGOSTMessages
{
    public class TaskInfo
    {

        public const string REPORT_TASK_VERSION = "1.0.0.49";

        public const string REPORT_TASK_TYPE = "GOST"; // тип отчета


    }

}
