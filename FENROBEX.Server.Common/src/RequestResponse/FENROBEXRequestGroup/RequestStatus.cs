using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup
{
    /// <summary>
    /// Represents the status of a request as it gets processed.
    /// </summary>
    [DataContractAttribute()]
    public enum RequestStatus
    {
        /// <summary>
        /// Request is waiting to start processing.
        /// </summary>
        [EnumMember()]
        WaitingToStart,
        /// <summary>
        /// Request is currently being processed.
        /// </summary>
        [EnumMember()]
        InProcess,
        /// <summary>
        /// Request processing has finished.
        /// </summary>
        [EnumMember()]
        Finished,
        /// <summary>
        /// An error occurred during request processing.
        /// </summary>
        [EnumMember()]
        Error,
        /// <summary>
        /// Request processing has been canceled.
        /// </summary>
        [EnumMember()]
        Canceled,
        /// <summary>
        /// Request processing has been aborted.
        /// </summary>
        [EnumMember()]
        Aborted
    }
}
