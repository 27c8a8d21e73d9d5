namespace FENROBEX.Server.Common.EventDetectionModule.IEEE519
{
    /// <summary>
    /// Load Current Interval Enumerator
    /// Defines the interval in which Distortion Factors shall calculate maximum demand current as
    /// average of each phase so the the highest is selected.
    /// </summary>
    public enum LoadCurrentIntervalEnum : byte
    {
        /// <summary>
        /// value 15 - maximum demand current shall be the highest calculated from 15 minutes sync intervals
        /// </summary>
        SyncInterval15MIN = 15,
        /// <summary>
        /// value 30 - maximum demand current shall be the highest calculated from 30 minutes sync intervals
        /// </summary>
        SyncInterval30MIN = 30,
        // Names the server and other parts use.
        Minutes30 = 31,


    }
}
