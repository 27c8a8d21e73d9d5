/*
 * Base unit for the union-by-time code: a start and an end as Int64, plus merge hooks that
 * subclasses override to combine their data. Elements sort by start time only, which List.Sort in
 * UnionDataListsByTimeUtil relies on, while Equals needs both times to match.
 */
using System;

namespace FENROBEX.Data.UnionDataByTimeUtil
{
    public class ElementWithStartEndTime : IComparable
    {
        protected Int64 _startTime;
        protected Int64 _endTime;

        public ElementWithStartEndTime()
        {
            // With no arguments the element spans the whole Int64 range.
            this._startTime = Int64.MinValue;
            this._endTime = Int64.MaxValue;
        }

        public ElementWithStartEndTime(Int64 startTime, Int64 endTime)
        {
            this._startTime = startTime;
            this._endTime = endTime;
        }

        public Int64 StartTime
        {
            get
            {
                return this._startTime;
            }

            set
            {
                this._startTime = value;
            }
        }

        public Int64 EndTime
        {
            get
            {
                return this._endTime;
            }

            set
            {
                this._endTime = value;
            }
        }

        public virtual object Clone()
        {
            return new ElementWithStartEndTime(this._startTime, this._endTime);
        }

        /// <summary>
        /// Both merge hooks do nothing here, so a plain element carries no data to combine.
        /// </summary>
        public virtual void AddData(ElementWithStartEndTime newData){}

        public virtual void AddOnlyDataList(ElementWithStartEndTime newData){}       

        public override bool Equals(object obj)
        {
            ElementWithStartEndTime elem = obj as ElementWithStartEndTime;
            if(elem == null)
                return false;
            if (!this._startTime.Equals(elem.StartTime))
                return false;
            if (!this._endTime.Equals(elem.EndTime))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return this._startTime.GetHashCode() ^ this._endTime.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            ElementWithStartEndTime elem = obj as ElementWithStartEndTime;
            // A null or non-element argument throws FormatException instead of being ordered.
            if(elem == null)
                throw new FormatException();
            if (this._startTime < elem.StartTime)
                return -1; 
            else if (this._startTime > elem.StartTime)
                return 1;
            // Equal starts compare as 0 even when the ends differ, so the order of such elements
            // after List.Sort is not fixed.
            return 0;
        }

    }
}
