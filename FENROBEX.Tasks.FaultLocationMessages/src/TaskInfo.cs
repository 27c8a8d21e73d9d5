/*
 * Declares two public string constants, a task version and a task type name.
 */
namespace FENROBEX.Tasks.FaultLocationMessages
{
    public class TaskInfo
    {
        public const string REPORT_TASK_VERSION = "1.0.0.21";
        public const string REPORT_TASK_TYPE = "ReportFaultLocation";
    }
}
