namespace FENROBEX.AddOn.HostView.Tasks
{
    /// <summary>
    /// status code for task Operation such as suspend,resume
    /// </summary>
    public enum OperationCode
    {
        /// <summary>
        /// The operation was successfull
        /// </summary>
        Successfull,
        /// <summary>
        /// The operation was failed
        /// </summary>
        Failed,
        /// <summary>
        /// The Task is already suspended
        /// </summary>
        TheTaskAlreadySuspended,
        /// <summary>
        /// The state of teh operation is undefined
        /// </summary>
        NotDefined
    }

    /// <summary>
    /// Represents the status for a Task Operation
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// The status of the Task operation
        /// </summary>
        OperationCode StatusCode { get;}

        /// <summary>
        /// Description of the status of the Task operation
        /// </summary>
        string Description { get; }
    }
}
