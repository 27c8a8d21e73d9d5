/*
 * Immutable status value pairing an OperationCode with a description, exposed through
 * IOperationStatus. SuccessfullStatus builds a new instance with an empty description on every
 * access.
 */
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportNRSTask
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

        public static OperationStatus SuccessfullStatus { get { return new OperationStatus("", OperationCode.Successfull); } }
    }
}
