/*
 * Declares two public string constants holding a version string and a type label.
 */
namespace FENROBEX.Tasks.ExportGenericMessages
{
    public class TaskInfo
    {
        public const string REPORT_TASK_VERSION =  "1.0.0.37";
        public const string REPORT_TASK_TYPE = "Generic";
    }
}
