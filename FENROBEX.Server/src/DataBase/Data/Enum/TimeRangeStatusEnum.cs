namespace FENROBEX.Server.DataBase.Data.Enum
{
    /// <summary>
    /// Represent a kind of holly data and events for time range.
    /// </summary>
    public enum TimeRangeStatusEnum : byte
    {
        /// <summary>
        /// All data have (energy and all calculated power quality parameters)
        /// </summary>
        AllData,

        /// <summary>
        ///   All data, all RMS and Energy, have. All events have only Power Quality Events Are Missing.
        /// </summary>
        AllEvents,
        /// <summary>
        /// All data, all RMS and Energy, have. Only Events based on RMS-like calculation (INT, DIP...) have, others are messing.
        /// </summary>
        OnlyRMSBasedEvents,
    }
}
