/*
 * Publishes the task's version as a compile-time constant; instances carry no state or behaviour.
 */
using FENROBEX.Measurement.Validators;

namespace FENROBEX.Tasks.ExportComtradeMessages
{
    public class TaskInfo
    {
        public const string TASK_VERSION = "1.0.0.49";
        #region Constructors

        public TaskInfo()
        {


        }
        #endregion
    }
}
