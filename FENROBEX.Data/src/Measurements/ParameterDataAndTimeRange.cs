using FENROBEX.Data.Common.Values;
using System.Collections.Generic;

namespace FENROBEX.Data.Measurements
{
    /// <summary>
    /// One parameter's values with their time ranges: StartTimeList, EndTimeList, HistoricalDataList
    /// and StatusList are parallel, so entry i of each describes the same interval. The given lists
    /// are kept, not copied: the server's DALs hand the same time lists to every parameter of a table
    /// and fill HistoricalDataList row by row afterwards.
    /// </summary>
    public class ParameterDataAndTimeRange<T>
    {
        private List<long> _StartTimeList;
        private List<long> _EndTimeList;
        private List<T> _HistoricalDataList;
        private List<DataValueStatus> _StatusList;

        /// <summary>
        /// Time ranges only; the values are added to HistoricalDataList later.
        /// </summary>
        public ParameterDataAndTimeRange(List<long> startTimeList, List<long> endTimeList)
            : this(startTimeList, endTimeList, new List<T>(), new List<DataValueStatus>())
        {
        }

        public ParameterDataAndTimeRange(List<long> startTimeList, List<long> endTimeList, List<T> historicalDataList)
            : this(startTimeList, endTimeList, historicalDataList, new List<DataValueStatus>())
        {
        }

        public ParameterDataAndTimeRange(List<long> startTimeList, List<long> endTimeList, List<T> historicalDataList, List<DataValueStatus> statusList)
        {
            _StartTimeList = startTimeList;
            _EndTimeList = endTimeList;
            _HistoricalDataList = historicalDataList;
            _StatusList = statusList;
        }

        public List<long> StartTimeList
        {
            get { return _StartTimeList; }
        }

        public List<long> EndTimeList
        {
            get { return _EndTimeList; }
        }

        public List<T> HistoricalDataList
        {
            get { return _HistoricalDataList; }
            set { _HistoricalDataList = value; }
        }

        /// <summary>
        /// Status of each value; empty when the source gave none.
        /// </summary>
        public List<DataValueStatus> StatusList
        {
            get { return _StatusList; }
        }
    }
}
