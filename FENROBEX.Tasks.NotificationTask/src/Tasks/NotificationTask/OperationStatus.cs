/*
 * Immutable pair of an operation code and a description.
 */
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.NotificationTask
{
    public class OperationStatus : IOperationStatus
    {
        private readonly OperationCode _code;
        private readonly string _description;

        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }

        public OperationCode StatusCode => _code;

        public string Description => _description;

        /// <summary>
        /// Builds a new instance on each access, with an empty description and the zero value of
        /// OperationCode.
        /// </summary>
        public static OperationStatus SuccessfullStatus =>
           new OperationStatus("", 0);
    }
}
