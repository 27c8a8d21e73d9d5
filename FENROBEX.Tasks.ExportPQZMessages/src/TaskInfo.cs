namespace FENROBEX.Tasks.ExportPQZMessages
{
    /// <summary>
    /// Holds the task's version as one compile-time constant, so any code reading it gets the value
    /// baked in at build.
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// Task Version
        /// </summary>
        public const string TASK_VERSION = "1.0.0.48";
    }
}
