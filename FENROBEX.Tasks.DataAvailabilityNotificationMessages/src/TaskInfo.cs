/*
 * Exposes a fixed task version string as a public constant.
 */
namespace FENROBEX.Tasks.DataAvailabilityNotificationMessages
{
    public class TaskInfo
    {
        public TaskInfo()
        {

        }

        /// <summary>
        /// Const values are compiled into each referencing assembly.
        /// </summary>
        public const string TASK_VERSION = "1.0.0.8"; 
    }
}
