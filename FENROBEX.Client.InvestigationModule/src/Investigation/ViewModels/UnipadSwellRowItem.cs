/*
 * Holds one table row: a caption for a value range plus event counts in three duration buckets
 * (10–500 ms, 500–5000 ms, 5000–60000 ms), with reset and WPF change notification.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class UnipadSwellRowItem : NotificationObject
    {
        public UnipadSwellRowItem(string valueCaption)
        {
            ValueRangeCaption = valueCaption;
        }

        public string ValueRangeCaption { get; set; }

        public int EventsCount_10_500_ms { get; set; }
        public int EventsCount_500_5000_ms { get; set; }
        public int EventsCount_5000_60000_ms { get; set; }

        internal void Reset()
        {
            EventsCount_10_500_ms = 0;
            EventsCount_500_5000_ms = 0;
            EventsCount_5000_60000_ms = 0;
            NotifyChange();
        }

        /// <summary>
        /// Each lower bound is exclusive and each upper bound inclusive, so 500 ms falls in the
        /// first bucket and 10 ms or 60001 ms is not counted. No notification is raised here;
        /// callers use NotifyChange after counting.
        /// </summary>
        internal void CountEvent(double durationInMs)
        {
            if (durationInMs > 10 && durationInMs <= 500)
                EventsCount_10_500_ms++;
            else if (durationInMs > 500 && durationInMs <= 5000)
                EventsCount_500_5000_ms++;
            else if (durationInMs > 5000 && durationInMs <= 60000)
                EventsCount_5000_60000_ms++;
        }

        internal void NotifyChange()
        {
            RaisePropertyChanged(new string[] { "EventsCount_10_200_ms", "EventsCount_10_500_ms", "EventsCount_500_5000_ms", "EventsCount_5000_60000_ms" });
        }
    }
}
