namespace FENROBEX.AddOn.HostView
{
    /// <summary>
    /// Status code for gateway functions
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// The default state of the process
        /// </summary>
        NotDefined,
        /// <summary>
        /// The process finished successfully
        /// </summary>
        Success,
        /// <summary>
        /// The process failed
        /// </summary>
        Failure,
        /// <summary>
        /// The device is Disconnected
        /// </summary>
        DeviceIsDisconnected,
        /// <summary>
        /// The IP Address not defined
        /// </summary>
        IPNotDefined,
        /// <summary>
        /// Certificate error
        /// </summary>
        CertificateError,
        /// <summary>
        /// fail to parse
        /// </summary>
        FailToParseResponse,
        // Names the server and other parts use.
        Error,
        SslCertificationError,
        Successful,
        InvalidParameter,
        HttpsError,
        Undefined,
        TimeOut,
        Successfull,
        UNCNOWN,
        FAIL_TO_RESPONSE,
        Succeeded,
        OK,
        Normal,
        ConnectionTimeout,
        UnexpectedError,
        DEVICE_BUSY,
        DEVICE_CONFLICT,
        NoIPDefined
    }


    /// <summary>
    /// Represents the process status of a gateway's operation
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// The process status of the gateway
        /// </summary>
        StatusCode StatusCode { get; }

        /// <summary>
        /// Description of the process
        /// </summary>
        string StatusDescription { get; }
    }
}
