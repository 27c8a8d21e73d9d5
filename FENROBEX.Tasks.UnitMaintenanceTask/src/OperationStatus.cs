/*
 * Holds one operation's result as an IOperationStatus: a code and a description, both fixed at
 * construction and read back unchanged.
 */
namespace FENROBEX.Tasks.UnitMaintenanceTask
{
    using FENROBEX.AddOn.Views.Tasks;

    public class OperationStatus : IOperationStatus
    {
        readonly OperationCode _code;
        readonly string _description;
        /// <summary>
        /// The description comes before the code here, the reverse of the property order.
        /// </summary>
        public OperationStatus(string description, OperationCode code)
        {
            _code = code;
            _description = description;
        }
        #region IOperationStatus Members

        public OperationCode StatusCode
        {
            get { return _code; }
        }

        public string Description
        {
            get { return _description; }
        }
        #endregion

        /// <summary>
        /// Each read builds a new instance with the Successfull code.
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get
            {
                return new OperationStatus("", OperationCode.Successfull);
            }
        }
    }
}
