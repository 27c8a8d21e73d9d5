/*
 * Pairs an operation's status code with a description; the code is fixed at construction, while
 * the description stays writable.
 */
using FENROBEX.AddOn.Views;

namespace FENROBEX.LINAX.PQ5000.Gateway
{
    public class OperationStatus : IOperationStatus
    {
        public OperationStatus(StatusCode code, string desc)
        {
            StatusCode = code;
            StatusDescription = desc;
        }

        public StatusCode StatusCode { get; private set; }

        public string StatusDescription { get; set; }

        /// <summary>
        /// Each read builds a new instance, so editing one instance's description leaves later
        /// success statuses empty.
        /// </summary>
        public static OperationStatus SuccessfullStatus { get { return new OperationStatus(StatusCode.Success, string.Empty); } }
    }
}
