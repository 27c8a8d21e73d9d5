/*
 * Holds the task's version number as a compile-time constant string.
 */
namespace FENROBEX.Tasks.ExportCSVMessages
{
    public class TaskInfo
    {
        public const string TASK_VERSION = "1.0.0.53";
    }
}
