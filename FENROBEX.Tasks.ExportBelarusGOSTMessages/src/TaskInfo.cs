/*
 * Holds two constant strings giving this task's version and type name.
 */
namespace FENROBEX.Tasks.ExportBelarusGOSTMessages
{
    public class TaskInfo
    {
        public const string REPORT_TASK_VERSION = "1.0.0.18";

        public const string REPORT_TASK_TYPE = "BelarusGOST";
    }
}
