using System;

namespace FENROBEX.AddOn.HostView.Tasks
{
    /// <summary>
    /// State of the task
    /// </summary>
    public enum TaskStateCode
    {
        /// <summary>
        /// Values are implicit and run from zero, so Starting is the default value of this enum,
        /// not NotDefined. Inserting or reordering members renumbers every later member, so any
        /// stored numeric state would change meaning; add new codes at the end.
        /// </summary>
        Starting,
        FinishedSuccessfully,
        FinishedWithoutOutput,
        FinishedWithErrors,
        SkipTaskResult,
        Error,
        RequestingData,
        ComputingData,
        CreateLayout,
        Resumed,
        Stopped,
        /// <summary>
        /// NotDefined is not zero, so an unassigned state field reads as Starting.
        /// </summary>
        NotDefined,
        TimeRangeIsTooLongForReport,
        FinishedSuccessfullyFailToWriteOutput,
        WaitForData,
        Idle,
        TopologyNotMatch,
        CalculationTimeIsTooLongDueToBinaryInvestigation,
        // Names the server and other parts use.
        Cancelled,
        DoNotCancel,
        CommunicationError,
        CommunicationErrorRetry,
        Passed,
        Info,
        Warrning_event
    }

    /// <summary>
    /// Represents the status of a HostView Task.
    /// </summary>
    public interface ITaskState
    {
        /// <summary>
        /// State of the task
        /// </summary>
        TaskStateCode StateCode { get; }

        /// <summary>
        /// Description provided by the developer of the task
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Progress Percentage
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Task Unique ID
        /// </summary>
        Guid TaskID { get; }

        /// <summary>
        /// Any kid of additional XML, this data can be XML or anything else
        /// For Example: If there is an of error response from device, the response may placed in this property.
        /// </summary>
        string AdditionalData { get; }

        /// <summary>
        /// Message to publish for SMS notification.
        /// </summary>
        string SMSNotificationMessage { get; }

        /// <summary>
        /// Message for email notification
        /// </summary>
        string EmailNotificationMessage { get; }
    }
}
