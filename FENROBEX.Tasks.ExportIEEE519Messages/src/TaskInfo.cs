/*
 * Holds constant strings that give this report task's version and type.
 */
namespace FENROBEX.Tasks.ExportIEEE519Messages
{
    public class TaskInfo
    {
        public const string REPORT_TASK_VERSION = "1.0.0.21";
        public const string REPORT_TASK_TYPE = "IEEE519";
    }
}
