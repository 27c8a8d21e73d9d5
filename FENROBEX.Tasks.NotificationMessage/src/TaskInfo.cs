/*
 * Exposes the version string as a constant, which is inlined into callers at compile time.
 */
namespace FENROBEX.Tasks.NotificationMessage
{
    public class TaskInfo
    {
        public const string TASK_VERSION = "1.0.0.23";
    }
}
