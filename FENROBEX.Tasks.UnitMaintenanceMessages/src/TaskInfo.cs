/*
 * Exposes a fixed version string through a public constant.
 */
namespace FENROBEX.Tasks.UnitMaintenanceMessages
{
    public class TaskInfo
    {
        /// <summary>
        /// As a const, referencing assemblies copy this value when they compile.
        /// </summary>
        public const string TASK_VERSION = "1.0.0.25";

        public TaskInfo()
        {
        }
    }
}
