/*
 * Holds a status code and its description for operation results, with the text given explicitly or
 * taken from the code's Description extension.
 */
using FENROBEX.AddOn.Views;
using FENROBEX.Translator;

namespace FENROBEX.FastModbusGateway
{
    /// <summary>
    /// Implements the IOpeationStatus interface used in operation results
    /// </summary>
	public class OperationStatus : IOperationStatus
    {
        public OperationStatus(string desc, StatusCode status)
        {
            StatusCode = status;
            StatusDescription = desc;
        }

        public OperationStatus(StatusCode status):
        this(status.Description(), status)
        {
        }

        public OperationStatus()
        {
        }


        public StatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }

        /// <summary>
        /// Because this is an expression-bodied property, each read builds a new instance with an
        /// empty description instead of returning a shared one.
        /// </summary>
        public static IOperationStatus SuccessfullStatus =>
            new OperationStatus("", StatusCode.Success);
    }
}
