/*
 * Holds the immutable result of an operation: a code and a description fixed at construction, plus
 * a shortcut for success.
 */
namespace FENROBEX.Tasks.ExportPQZTask {
    public class OperationStatus : AddOn.Views.Tasks.IOperationStatus {
        private readonly AddOn.Views.Tasks.OperationCode _code;
        private readonly string _description;

        public OperationStatus ( string description, AddOn.Views.Tasks.OperationCode code ) {
            _code = code;
            _description = description;
        }
        public AddOn.Views.Tasks.OperationCode StatusCode {
            get { return _code; }
        }

        public string Description {
            get { return _description; }
        }

        public static OperationStatus SuccessfullStatus
        {
            // Each read creates a new instance with an empty description.
            get { return new OperationStatus( "", AddOn.Views.Tasks.OperationCode.Successfull ); }
        }
    }
}
