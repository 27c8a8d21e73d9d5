namespace FENROBEX.AddOn.HostView.Converter
{
    /// <summary>
    /// Status code for converter function
    /// </summary>
    public enum ConverterRecordCode
    {
        /// <summary>
        /// Success is the zero value, so a status left unset reads as Success. NoMoreRecords is the
        /// code that ends a GetNextRecord loop.
        /// </summary>
        Success,
        Fail,
        NoMoreRecords,
        FileNotInitiated
    }

    /// <summary>
    /// Represents the status of a converter operation
    /// </summary>
    public interface IOperationStatus
    {
        /// <summary>
        /// The status of the converter operation
        /// </summary>
        ConverterRecordCode StatusCode { get; }

        /// <summary>
        /// Description of the status
        /// </summary>
        string StatusDescription { get; }
    }

}
