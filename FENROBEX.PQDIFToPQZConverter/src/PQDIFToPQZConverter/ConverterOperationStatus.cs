/*
 * Carries an operation result as a StatusCode plus a readable description, both set once in the
 * constructor and read-only outside the class.
 */
using FENROBEX.AddOn.Views.Converter;

namespace FENROBEX.PQDIFToPQZConverter
{
    // Define status class 
    internal class ConverterOperationStatus : IOperationStatus
    {
        public ConverterOperationStatus(StatusCode code, string description)
        {
            Code = code;
            Description = description;
        }
        public StatusCode Code { get; private set; }
        public string Description { get; private set; }
    }
}
