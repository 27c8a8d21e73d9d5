namespace FENROBEX.Client.Infrastructers.Data.Workspace.PQ
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Settings for power quality related features.
    /// </summary>
    [Serializable]
    [XmlType]
    public class PoweQualitySettings
    {
        /// <summary>
        /// Defaults apply only when an element is absent from the saved XML.
        /// </summary>
        public PoweQualitySettings()
        {
            MaximumNumberOfEvents = 5000;
            HideMaskedEvents = true;

            IsEventsAggregationEnabled = false;
            // Zero duration goes with aggregation being disabled by default.
            AggregationDuration = 0;
        }

        /// <summary>
        /// Gets or sets the maximum number of events that will be displayed in the events table.
        /// </summary>
        [XmlElement]
        public int MaximumNumberOfEvents { get; set; }
        /// <summary>
        /// Gets or sets a value indicating if masked events will be hidden from the events table.
        /// </summary>
        [XmlElement]
        public bool HideMaskedEvents { get; set; }
        /// <summary>
        /// Gets or sets a value indicationg if events aggregation is enabled.
        /// </summary>
        [XmlElement]
        public bool IsEventsAggregationEnabled { get; set; }
        /// <summary>
        /// Gets or sets the duration of the event aggregation.
        /// </summary>
        [XmlElement]
        public double AggregationDuration { get; set; }
    }
}
