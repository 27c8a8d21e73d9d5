/*
 * Immutable pair of an operation code and description text, exposed through IOperationStatus.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.CommonReport.Output
{
    public class OperationStatus : IOperationStatus
    {
        private readonly OperationCode _code;
        private readonly string _description;
        public OperationStatus(String description, OperationCode code)
        {
            _code = code;
            _description = description;
        }

        public OperationCode StatusCode
        {
            get { return _code; }
        }

        public String Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Builds a new instance with an empty description on each read, so two reads are never the
        /// same object reference.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get { return new OperationStatus("", OperationCode.Successfull); }
        }
    }
}
