namespace FENROBEX.Data.Measurements
{
    using System.Collections.Generic;

    using TelroLor;

    /// <summary>
    /// List of the DateTime Container
    /// </summary>
    public class DateTimeRangeContainer
    {
        /// <summary>
        /// list of start time.
        /// </summary>
        private List<PQZDateTime> _StartTimeList;

        /// <summary>
        /// The list of end time.
        /// </summary>
        private List<PQZDateTime> _EndTimeList;

        /// <summary>
        /// initialize the start time and end time list.
        /// </summary>
        public DateTimeRangeContainer()
        {
            // The lists are parallel, so entry n of each forms one range. AddTimeRange keeps them
            // the same length.
            _StartTimeList = new List<PQZDateTime>();
            _EndTimeList = new List<PQZDateTime>();
        }

        /// <summary>
        /// initialize the start time and end time list based on given values.
        /// </summary>
        /// <param name="startTimeList">set start time list.</param>
        /// <param name="endTimeList">set end time list.</param>
        public DateTimeRangeContainer(List<PQZDateTime> startTimeList, List<PQZDateTime> endTimeList)
        {
            // The given lists are kept, not copied, so changes made by the caller or through this
            // instance are seen on both sides.
            _StartTimeList = startTimeList;
            _EndTimeList = endTimeList;
        }

        /// <summary>
        /// add the start time and end time to the list.
        /// </summary>
        /// <param name="startTime">set start time.</param>
        /// <param name="endTime">set end time.</param>
        public void AddTimeRange(PQZDateTime startTime, PQZDateTime endTime)
        {
            _StartTimeList.Add(startTime);
            _EndTimeList.Add(endTime);
        }

        /// <summary>
        /// Gets start time list.
        /// </summary>
        public List<PQZDateTime> StartTimeList => _StartTimeList;

        /// <summary>
        /// Gets end time list.
        /// </summary>
        public List<PQZDateTime> EndTimeList => _EndTimeList;
    }
}
