using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.GroupBuilder
{
    /// <summary>
    /// The consecutive signal cycles that CycleSelector collects into one class A group (10 cycles
    /// at 50 Hz, 12 at 60 Hz), sampled by SampleGroup and wrapped by SignalsGroup. StartTime and
    /// EndTime are in PQZ ticks and are set by CycleSelector; a synchronized group may start or end
    /// inside a cycle.
    /// </summary>
    public class CycleGroup : ICloneable
    {
        private List<SignalsCycle> _cycleList;

        public CycleGroup()
        {
            _cycleList = new List<SignalsCycle>();
        }

        public void Add(SignalsCycle cycle)
        {
            _cycleList.Add(cycle);
        }

        /// <summary>
        /// Empties the group and resets its times and flags.
        /// </summary>
        public void Clear()
        {
            _cycleList.Clear();
            StartTime = 0;
            EndTime = 0;
            IsSynchronize = false;
            IsFull = false;
            IsStartAt10Min = false;
        }

        /// <summary>
        /// A copy with its own list of the same cycles.
        /// </summary>
        public object Clone()
        {
            CycleGroup ret = (CycleGroup)this.MemberwiseClone();
            ret._cycleList = new List<SignalsCycle>(_cycleList);
            return ret;
        }

        /// <summary>
        /// Drops the group's references to its cycles once they have been sampled; the times and
        /// flags stay.
        /// </summary>
        public void FreeCycleData()
        {
            _cycleList.Clear();
        }

        /// <summary>
        /// The nominal of the signal in the group's first cycle; 0 for an empty group or a signal
        /// that is not a virtual channel.
        /// </summary>
        public double GetNominal(SignalIdentifier signalID)
        {
            if (_cycleList.Count == 0)
                return 0;

            SignalCycleVirtualChannel signal = _cycleList[0].GetSignal(signalID) as SignalCycleVirtualChannel;
            return signal == null ? 0 : signal.Nominal;
        }

        public SignalsCycle this[int index]
        {
            get { return _cycleList[index]; }
        }

        public int Count
        {
            get { return _cycleList.Count; }
        }

        public List<SignalsCycle> CycleList
        {
            get { return _cycleList; }
        }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public PQZDateTime StartTimeDT { get { return new PQZDateTime(StartTime); } }

        public PQZDateTime EndTimeDT { get { return new PQZDateTime(EndTime); } }

        public double DurationInSeconds
        {
            get { return (double)(EndTime - StartTime) / PQZTimeSpan.PQZTicksPerSecond; }
        }

        public bool IsSynchronize { get; set; }

        public bool IsFull { get; set; }

        public bool IsStartAt10Min { get; set; }
    }
}
