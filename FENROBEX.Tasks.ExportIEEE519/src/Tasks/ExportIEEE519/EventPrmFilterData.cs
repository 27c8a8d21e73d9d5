using FENROBEX.PowerQuality;
using TelroLor;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// Sub structure to hold the filter parameters to filter the seletced events
    /// </summary>
    internal class EventPrmFilterData
    {
        /// <summary>
        /// Gets or sets the Duration border between short and long events.
        /// </summary>
        /// <value>
        /// The duration border between short and long events.
        /// </value>
        public PQZTimeSpan DurationBorderBetweenShortAndLongEvents { get; set; }
    }
}
