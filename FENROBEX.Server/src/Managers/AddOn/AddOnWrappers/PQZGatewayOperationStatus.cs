/*
 * A plain IOperationStatus that carries a status code fixed at construction and a description
 * callers may change.
 */
using FENROBEX.AddOn.HostView;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    public class PQZGatewayOperationStatus : IOperationStatus
    {
        public PQZGatewayOperationStatus(StatusCode code, string desc)
        {
            StatusCode = code;
            StatusDescription = desc;
        }

        public StatusCode StatusCode { get; private set; }

        public string StatusDescription { get; set; }


        /// <summary>
        /// Each read builds a new Success instance with an empty description, so editing one leaves
        /// later reads unchanged.
        /// </summary>
        public static PQZGatewayOperationStatus SuccessfullStatus
        {
            get { return new PQZGatewayOperationStatus(StatusCode.Success, string.Empty); }
        }
    }
}
