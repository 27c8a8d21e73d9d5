using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportPQDIFTask
{
    /// <summary>
    /// Immutable once built: code and description are fixed by the constructor.
    /// </summary>
    public class OperationStatus : IOperationStatus
    {
        private readonly OperationCode _code;
        private readonly string _description;

        /// <summary>
        /// creates new instance of <see cref="OperationStatus"/>.
        /// </summary>
        /// <param name="description">Description of operation status</param>
        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }

        /// <summary>
        /// Gets operations status code
        /// </summary>
        public OperationCode StatusCode
        {
            get
            {
                return _code;
            }
        }

        /// <summary>
        /// Gets operations description
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// Returns a new instance on every read, with an empty description, so callers must not
        /// compare instances by reference.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get { return new OperationStatus("", OperationCode.Successfull); }
        }
    }
}
