using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Node.RealTimeData
{
    public class ParameterData
    {
        private RealTimeDataParameterCode _Name;
        private Queue<ValueAndTimeObject> _HistotyValues;
        private ValueAndTimeObject _LastValue;
        private volatile int _MaxNumberOfValuesToKeep;
        private TimeSpan _TimeToRefresh;
        private DateTime _LastValueUpdated;
        private DateTime _LastTimeRequested;

        public ParameterData(RealTimeDataParameterCode Name, int NumberOfValues, TimeSpan TimeToRefresh)
        {
            if (NumberOfValues == 0)
            {
                throw new Exception("NumberOfValues and TimeToRefreshInMs Must be bigger than 0");
            }
            this._Name = Name;
            this._MaxNumberOfValuesToKeep = NumberOfValues;
            this._TimeToRefresh = TimeToRefresh;
            this._HistotyValues = new Queue<ValueAndTimeObject>();
        }

        /// <summary>
        /// Stores the value as the latest one, appends it to the history and stamps the update time
        /// in UTC, then trims the history to the newest NumberOfValues entries; with a limit of 3,
        /// the fourth call drops the first value.
        /// </summary>
        public void SetValue(object value, DateTime time)
        {
            ValueAndTimeObject d = new ValueAndTimeObject(value, time);
            this._LastValue = d;
            lock (this._HistotyValues)
            {
                this._HistotyValues.Enqueue(d);
                this._LastValueUpdated = DateTime.UtcNow;
            }
            // Trimming runs after each append, so a lowered NumberOfValues only takes effect on
            // the next SetValue.
            TruncateHistory();
        }

        /// <summary>
        /// Reading stamps LastTimeRequested, so callers can tell when the parameter was last read.
        /// </summary>
        public ValueAndTimeObject GetLastValue()
        {
            this._LastTimeRequested = DateTime.UtcNow;
            return _LastValue;
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while SetValue keeps
        /// adding.
        /// </summary>
        public List<ValueAndTimeObject> GetHistotyValues()
        {
            this._LastTimeRequested = DateTime.UtcNow;
            lock (this._HistotyValues)
            {
                return _HistotyValues.ToList();
            }
        }


        #region Properties

        /// <summary>
        /// Holds a TimeSpan despite the name, and nothing in this class reads it.
        /// </summary>
        public TimeSpan TimeToRefreshInMs
        {
            get { return _TimeToRefresh; }
            set { _TimeToRefresh = value; }
        }

        public int NumberOfValues
        {
            get { return _MaxNumberOfValuesToKeep; }
            set { _MaxNumberOfValuesToKeep = value; }
        }

        public DateTime LastTimeRequested
        {
            get { return _LastTimeRequested; }
        }

        public DateTime LastValueUpdated
        {
            get { return _LastValueUpdated; }
        }

        #endregion 

        #region Ohter

        /// <summary>
        /// Dequeue removes the oldest entries first, so the queue keeps the newest values in
        /// arrival order.
        /// </summary>
        private void TruncateHistory()
        {
            lock (this._HistotyValues)
            {
                while (_HistotyValues.Count > _MaxNumberOfValuesToKeep)
                {
                    _HistotyValues.Dequeue();
                }
            }
        }

        #endregion
    }
}
