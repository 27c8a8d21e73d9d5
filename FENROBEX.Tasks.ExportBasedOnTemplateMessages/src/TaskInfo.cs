/*
 * Declares a version string as a public compile-time constant.
 */
namespace FENROBEX.Tasks.ExportBasedOnTemplateMessages
{
    public class TaskInfo
    {
        /// <summary>
        /// Const values are embedded into referencing assemblies, so changing this requires
        /// recompiling them.
        /// </summary>
        public const string TASK_VERSION = "1.0.0.14";
    }
}
