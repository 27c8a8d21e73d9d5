/*
 * Publishes the task's version as a constant; instances carry no state.
 */
namespace FENROBEX.Tasks.ExportComtradeMessages
{
    public class TaskInfo
    {
        /// <summary>
        /// Other assemblies embed this const value when they compile.
        /// </summary>
        public const string TASK_VERSION = "1.0.0.53";

        public TaskInfo()
        {
        }

    }
}
