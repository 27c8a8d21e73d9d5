namespace FENROBEX.Tasks.ExportPQZTask
{
    /// <summary>
    /// Name parts of the [AddIn] attribute on ExportPQZTask (written here: the file that held them is missing). The
    /// prefix is the tasks' namespace, as in the task's translation keys ("FENROBEX.Tasks.ExportPQZTask_...").
    /// </summary>
    internal static class Constants
    {
        internal const string PREFIX = "FENROBEX.Tasks.";
        internal const string NAMESPACE_PATH = " - FENROBEX.Tasks.";
    }
}
