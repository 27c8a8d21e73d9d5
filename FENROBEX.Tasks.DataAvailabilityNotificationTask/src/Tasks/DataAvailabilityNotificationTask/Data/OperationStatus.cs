/*
 * Pairs an operation code with a description and exposes both read-only. SuccessfullStatus
 * supplies a success result with an empty description.
 */
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTask.Data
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

        public OperationCode StatusCode
        {
            get { return _code; }
        }

        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Each read builds a new instance, so two reads are never the same reference.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get { return new OperationStatus("", OperationCode.Successfull); }
        }
    }
}
