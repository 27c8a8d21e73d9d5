/*
 * Wraps a status code and a description as an immutable IOperationStatus value.
 */
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask
{
    public class OperationStatus : IOperationStatus
    {

        public static OperationStatus SuccessfullStatus
        {
            // Builds a new object with an empty description on each access, so two reads are never
            // the same reference.
            get { return new OperationStatus("", OperationCode.Successfull); }
        }

        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }


        #region IOperationStatus implementation

        public OperationCode StatusCode
        {
            get { return _code; }
        }


        public string Description
        {
            get { return _description; }
        }

        #endregion


        #region private_fileds

        private readonly OperationCode _code;

        private readonly string _description;

        #endregion

    }
}
