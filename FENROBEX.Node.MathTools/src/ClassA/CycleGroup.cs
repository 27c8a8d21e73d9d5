using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Written for the build: the group of consecutive cycles that CycleSelector collects
    /// (10 cycles at 50 Hz, 12 at 60 Hz) and that ClassABaseData and SampleGroup read.
    /// StartTime and EndTime are in ticks and are set by CycleSelector; Clear empties the group
    /// and resets its flags, Clone copies it with its own list of the same cycles. IsFlagged is the
    /// IEC 61000-4-30 flag of the group; nothing in the part sets it yet, so groups read unflagged.
    /// </summary>
    public class CycleGroup : ICloneable
    {
        private List<CycleBase> _CycleList;
        private long _StartTime;
        private long _EndTime;
        private bool _IsSynchronize;
        private bool _IsFull;
        private bool _IsStartAt10Min;
        private bool _IsFlagged;

        public CycleGroup()
        {
            _CycleList = new List<CycleBase>();
        }

        /// <summary>
        /// A group of the given cycles (FrequencyData samples its own cycle list so).
        /// </summary>
        public CycleGroup(List<CycleBase> Cycles)
        {
            _CycleList = new List<CycleBase>(Cycles);
        }

        public void Add(CycleBase Cycle)
        {
            _CycleList.Add(Cycle);
        }

        public void Clear()
        {
            _CycleList.Clear();
            _StartTime = 0;
            _EndTime = 0;
            _IsSynchronize = false;
            _IsFull = false;
            _IsStartAt10Min = false;
            _IsFlagged = false;
        }

        public object Clone()
        {
            CycleGroup Ret = (CycleGroup)this.MemberwiseClone();
            Ret._CycleList = new List<CycleBase>(_CycleList);
            return Ret;
        }

        public CycleBase this[int Index]
        {
            get { return _CycleList[Index]; }
        }

        public int Count
        {
            get { return _CycleList.Count; }
        }

        public List<CycleBase> CycleList
        {
            get { return _CycleList; }
        }

        public long StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public long EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public DateTime StartTimeDT { get { return new DateTime(_StartTime); } }
        public DateTime EndTimeDT { get { return new DateTime(_EndTime); } }

        public long Duration
        {
            get { return _EndTime - _StartTime; }
        }

        public double DurationInSeconds
        {
            get { return (double)Duration / TimeSpan.TicksPerSecond; }
        }

        /// <summary>
        /// The nominal of the group's first cycle; 0 for an empty group.
        /// </summary>
        public double Nominal
        {
            get { return _CycleList.Count > 0 ? _CycleList[0].Nominal : 0; }
        }

        public bool IsSynchronize
        {
            get { return _IsSynchronize; }
            set { _IsSynchronize = value; }
        }

        public bool IsFull
        {
            get { return _IsFull; }
            set { _IsFull = value; }
        }

        public bool IsStartAt10Min
        {
            get { return _IsStartAt10Min; }
            set { _IsStartAt10Min = value; }
        }

        public bool IsFlagged
        {
            get { return _IsFlagged; }
            set { _IsFlagged = value; }
        }
    }
}
