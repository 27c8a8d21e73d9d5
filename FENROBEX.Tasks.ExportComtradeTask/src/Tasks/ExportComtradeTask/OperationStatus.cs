/*
 * Pairs an operation code with a description for return as an IOperationStatus, both fixed at
 * construction through read-only fields. SuccessfullStatus builds a new instance on each access,
 * with code Successfull and an empty description.
 */
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportComtradeTask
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

        public static OperationStatus SuccessfullStatus
        {
            get
            {
                return (new OperationStatus("", FENROBEX.AddOn.Views.Tasks.OperationCode.Successfull));
            }
        }

    }
}
