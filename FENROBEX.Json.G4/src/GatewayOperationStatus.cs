/*
 * Carries a status code and its description as an IOperationStatus; the description is either
 * passed in or taken from EnumHelper.Description for the code.
 */
using FENROBEX.AddOn.Views;
using FENROBEX.Translator;

namespace FENROBEX.Json.G4
{
    public class GatewayOperationStatus : IOperationStatus
    {
        public GatewayOperationStatus(string desc,StatusCode status)
        {
            StatusCode = status;
            StatusDescription = desc;
        }
        public GatewayOperationStatus(StatusCode status)
            : this(EnumHelper.Description(status), status)
        { }
        /// <summary>
        /// Both properties have public setters, so either value can change after construction
        /// without the other being updated.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }
    }
}
