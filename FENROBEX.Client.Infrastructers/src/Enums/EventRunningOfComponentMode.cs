using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// This states defined the behavior of fetch and recalc in component of power qualities module.
    /// </summary>
    public enum EventRunningOfComponentMode
    {
        /// <summary>
        /// During fetch, events will be fetched from device - this mode will work only if device support this mechanizm.
        /// </summary>
        [LocalizedDescription("Inf_PQ_EventsFetchedFromDeviceMode", "Fetch from device")]
        FetchFromDevice,
        /// <summary>
        /// During fetch, events will be calculated from FENROBEX Server. In this mode no events will be fetched from device.
        /// This mode should be used when device not support this mechanizm. 
        /// </summary>
        [LocalizedDescription("Inf_PQ_EventsCalculateFetchedFromDeviceMode", "Calculate from FENROBEX server")]
        CalculateAndFetchFromDevice,
        Forbidden
    }
}
