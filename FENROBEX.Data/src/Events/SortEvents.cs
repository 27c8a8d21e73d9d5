using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Data.Events
{
    /// <summary>
    /// This class contain some inner classes which rules how to sort the EventBase
    /// </summary>
    public class SortEvents
    {
        /// <summary>
        ///  Sort Ascending by Start Time
        /// </summary>
        public class SortAscStartTime : IComparer<EventBase>
        {
            /// <summary>
            /// Events with equal start times return 0. List.Sort is not stable, so their relative
            /// order after sorting is not fixed. Null arguments throw.
            /// </summary>
            public int Compare(EventBase a, EventBase b)
            {
                if (a.StartTime > b.StartTime)
                    return 1;
                if (a.StartTime < b.StartTime)
                    return -1;

                return 0;
            }
        }

        /// <summary>
        ///  Sort descending by Start Time
        /// </summary>
        public  class SortDescStartTime : IComparer<EventBase>
        {
            /// <summary>
            /// This is the reverse of SortAscStartTime: later start times sort first, and equal
            /// times return 0.
            /// </summary>
            public int Compare(EventBase a, EventBase b)
            {
                if (a.StartTime < b.StartTime)
                    return 1;
                if (a.StartTime > b.StartTime)
                    return -1;
                 
                return 0;
            }
        }
    }
}
