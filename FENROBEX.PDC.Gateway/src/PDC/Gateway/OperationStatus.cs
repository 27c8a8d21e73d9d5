using FENROBEX.AddOn.Views;

namespace FENROBEX.PDC.Gateway
{
    /// <summary>
    /// The status a gateway call returns: a code and a free-text description.
    /// </summary>
    public class OperationStatus : IOperationStatus
    {
        public OperationStatus(StatusCode code, string description)
        {
            StatusCode = code;
            StatusDescription = description;
        }

        public StatusCode StatusCode { get; private set; }

        public string StatusDescription { get; set; }

        /// <summary>
        /// A new instance on each access, so a caller may change its description.
        /// </summary>
        public static OperationStatus SuccessfullStatus => new OperationStatus(StatusCode.Success, string.Empty);
    }
}
