/*
 * Pairs a status code with a description to report the result of an operation.
 */
using FENROBEX.AddOn.Views;

namespace FENROBEX.Telbetec.Gateway.Models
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
        /// Builds a new instance on every read, so changing one caller's description leaves other
        /// callers' statuses unchanged.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get
            {
                return new OperationStatus(StatusCode.Success, string.Empty);
            }
        }
    }
}
