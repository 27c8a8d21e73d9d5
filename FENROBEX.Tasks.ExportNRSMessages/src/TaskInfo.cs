/*
 * Declares two public string constants giving the report task's version and type.
 */
namespace FENROBEX.Tasks.ExportNRSMessages
{
    public class TaskInfo
    {
        public const string REPORT_TASK_VERSION = "1.0.0.61";
        public const string REPORT_TASK_TYPE = "NRS";
    }
}
