using FENROBEX.AddOn.Views;

namespace FENROBEX.Jalrino.Gateway.Models
{
    /// <summary>
    /// Model for operation status
    /// </summary>
    public class OperationStatus : IOperationStatus
    {
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        public OperationStatus(StatusCode code, string desc)
        {
            // The description can be changed after construction, but the status code cannot.
            StatusCode = code;
            StatusDescription = desc;
        }

        /// <summary>
        /// Operation status code
        /// </summary>
        public StatusCode StatusCode { get; private set; }

        /// <summary>
        /// Operation status description
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// A generic simple success operaiton status
        /// </summary>
        public static OperationStatus SuccessfullStatus
        {
            get
            {
                // Each call returns a new instance, so changing its description has no effect on
                // other callers.
                return new OperationStatus(StatusCode.Success, string.Empty);
            }
        }

    }
}
