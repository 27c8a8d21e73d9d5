namespace FENROBEX.Tasks.ExportExcelMessages
{
	/// <summary>
	/// Const values compile into referencing assemblies; rebuild callers after changing
	/// TASK_VERSION.
	/// </summary>
	public class TaskInfo
	{
		/// <summary>
		/// Current version of the task.
		/// </summary>
		public const string TASK_VERSION = "1.0.0.72";

		/// <summary>
		/// The constructor.
		/// </summary>
		public TaskInfo()
		{
		}
	}
}
