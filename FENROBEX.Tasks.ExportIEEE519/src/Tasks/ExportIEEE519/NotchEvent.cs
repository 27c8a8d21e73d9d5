using FENROBEX.Data.Events;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// Pairs a notch event with its area and THD values.
    /// </summary>
    public class NotchEvent
    {
        /// <summary>
        /// Notch Area Value
        /// </summary>
        public float NotchArea { get; set; }

        /// <summary>
        /// Notch THD (Value)
        /// </summary>
        public float NotchTHD { get; set; }

        /// <summary>
        /// Notch Event
        /// </summary>
        public PQEvent NotchEventData { get; set; }
    }
}
