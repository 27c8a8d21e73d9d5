namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    /// <summary>
    /// Calculation State When New LowRes is arrived
    /// </summary>
    public enum CalculationEventEnum
    {
        /// <summary>
        /// No Active Session
        /// </summary>
        Idle,
        /// <summary>
        /// LowRes arrived first time in state and relatvie variation changed. Search of event start high resolution.
        /// </summary>
        SearchStart,
        /// <summary>
        /// LowRes arrived in state of searching End Low Resolution (for this serach we have both StartHighResoultion and HighResoultion rows.
        /// </summary>
        SearchEndOrCancel,
        /// <summary>
        /// LowRes arrived in state of End where low resolution(not high ) is limitted cause of:
        /// FENROBEXTask.ProcessingInterval
        /// </summary>
        SearchEndInLowRes,
        // Names the server and other parts use.
        None,
    }
}
