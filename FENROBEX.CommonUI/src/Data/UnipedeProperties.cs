/*
 * Row and table models for counting dips and swells by duration band, each row tallying events for
 * one value range, plus a container holding the dip and swell rows with their column headers.
 */
using System.Collections.Generic;

using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
    public class UnipedeSwellRowItemData
    {
        public string ValueRangeCaption { get; set; }
        public int EventsCount_10_500_ms { get; set; }
        public int EventsCount_500_5000_ms { get; set; }
        public int EventsCount_5000_60000_ms { get; set; }

        /// <summary>
        /// Bands exclude their lower bound and include their upper, so 500 ms counts in the first
        /// band and 500.1 ms in the second; durations of 10 ms or less or above 60000 ms are not
        /// counted.
        /// </summary>
        internal void CountEvent(double durationInMs)
        {
            if (durationInMs > 10 & durationInMs <= 500)
            {
                EventsCount_10_500_ms++;
            }
            else if (durationInMs > 500 & durationInMs <= 5000)
            {
                EventsCount_500_5000_ms++;
            }
            else if (durationInMs > 5000 & durationInMs <= 60000)
            {
                EventsCount_5000_60000_ms++;
            }            
        }
    }

    public class UnipedeDataSource
    {
        /// <summary>
        /// Lists are created on construction and have private setters, so callers fill them in
        /// place rather than replacing them.
        /// </summary>
        public List<EventColumnType> DipsColunmnsHeader { get; private set; } = new List<EventColumnType>();
        public List<UnipedeDipsRowItemData> DipRows { get; private set; } = new List<UnipedeDipsRowItemData>();

        public List<EventColumnType> SwellsColunmnsHeader { get; private set; } = new List<EventColumnType>();
        public List<UnipedeSwellRowItemData> SwellRows { get; private set; } = new List<UnipedeSwellRowItemData>();
    }

    public class UnipedeDipsRowItemData
    {
        public string ValueRangeCaption { get; set; }
        public int EventsCount_10_200_ms { get; set; }
        public int EventsCount_200_500_ms { get; set; }
        public int EventsCount_500_1000_ms { get; set; }
        public int EventsCount_1000_5000_ms { get; set; }
        public int EventsCount_5000_60000_ms { get; set; }

        /// <summary>
        /// Same boundary rule as the swell rows with finer bands: 200 ms counts in the first band,
        /// 200.5 ms in the second, and anything outside the range above 10 up to 60000 ms is not
        /// counted.
        /// </summary>
        internal void CountEvent(double durationInMs)
        {
            if (durationInMs > 10 & durationInMs <= 200)
            {
                EventsCount_10_200_ms++;
            }
            else if (durationInMs > 200 & durationInMs <= 500)
            {
                EventsCount_200_500_ms++;
            }
            else if (durationInMs > 500 & durationInMs <= 1000)
            {
                EventsCount_500_1000_ms++;
            }
            else if (durationInMs > 1000 & durationInMs <= 5000)
            {
                EventsCount_1000_5000_ms++;
            }
            else if (durationInMs > 5000 & durationInMs <= 60000)
            {
                EventsCount_5000_60000_ms++;
            }
        }
    }
}
