using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// Class containing the filter for events
    /// </summary>
    public class EventRuleInfo
    {
        /// <summary>
        /// Gets or sets the event class list.
        /// </summary>
        /// <value>
        /// The event class list.
        /// </value>
        public List<EventClass> EventClassList { get; set; }

        /// <summary>
        /// Gets or sets the user tag set.
        /// </summary>
        /// <value>
        /// The user tag set.
        /// </value>
        public HashSet<byte> UserTagSet { get; set; }

        /// <summary>
        /// Gets or sets the maximum duration millisec.
        /// </summary>
        /// <value>
        /// The maximum duration millisec.
        /// </value>
        public float MaxDurationMilliSec { get; set; }

        /// <summary>
        /// Gets or sets the minimum duration millisec.
        /// </summary>
        /// <value>
        /// The minimum duration millisec.
        /// </value>
        public float MinDurationMilliSec { get; set; }

        /// <summary>
        /// Gets or sets the duration range type.
        /// </summary>
        /// <value>
        /// The duration range type.
        /// </value>
        public RangeEnum DurationRangeType { get; set; }
    }
}
