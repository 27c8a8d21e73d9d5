// Stand-in for GSF.TimeSeries' ConcentratorBase (Grid Solutions Framework; no registry serves it): sorts the
// measurements it is given into one frame per timestamp and publishes each frame, oldest first, once it has waited
// LagTime seconds for late measurements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GSF.TimeSeries
{
    public abstract class ConcentratorBase : IDisposable
    {
        private readonly object _framesLock = new object();
        private readonly SortedDictionary<long, Tuple<Frame, DateTime>> _frames = new SortedDictionary<long, Tuple<Frame, DateTime>>();
        private Timer _publicationTimer;
        private long _lastPublishedTimestamp;

        protected ConcentratorBase()
        {
            FramesPerSecond = 30;
            LagTime = 0.1;
            LeadTime = 1;
        }

        /// <summary>Seconds a frame waits for late measurements before it is published.</summary>
        public double LagTime { get; set; }

        /// <summary>Seconds a measurement's time may be ahead of this machine's clock (unless IgnoreBadTimestamps).</summary>
        public double LeadTime { get; set; }

        public bool IgnoreBadTimestamps { get; set; }

        public bool AllowPreemptivePublishing { get; set; }

        /// <summary>Measurement times are rounded to the nearest frame of FramesPerSecond.</summary>
        public bool RoundToNearestTimestamp { get; set; }

        public DownsamplingMethod DownsamplingMethod { get; set; }

        public int FramesPerSecond { get; set; }

        public bool Enabled { get; private set; }

        public virtual void Start()
        {
            lock (_framesLock)
            {
                _frames.Clear();
                _lastPublishedTimestamp = 0;
            }
            Enabled = true;
            int period = Math.Max(1, (int)(LagTime * 1000 / 2));
            _publicationTimer?.Dispose();
            _publicationTimer = new Timer(state => PublishReadyFrames(false), null, period, period);
        }

        public virtual void Stop()
        {
            Enabled = false;
            _publicationTimer?.Dispose();
            _publicationTimer = null;
        }

        public void SortMeasurement(IMeasurement measurement)
        {
            SortMeasurements(new[] { measurement });
        }

        public void SortMeasurements(IEnumerable<IMeasurement> measurements)
        {
            if (!Enabled || measurements == null)
                return;
            DateTime now = DateTime.UtcNow;
            lock (_framesLock)
            {
                foreach (IMeasurement measurement in measurements)
                {
                    long timestamp = RoundToNearestTimestamp ? RoundToFrame(measurement.Timestamp) : measurement.Timestamp.Value;
                    if (timestamp <= _lastPublishedTimestamp)
                        continue;
                    if (!IgnoreBadTimestamps && timestamp > now.Ticks + (long)(LeadTime * Ticks.PerSecond))
                        continue;
                    Tuple<Frame, DateTime> frame;
                    if (!_frames.TryGetValue(timestamp, out frame))
                    {
                        _frames[timestamp] = frame = Tuple.Create(new Frame(timestamp), now);
                    }
                    // LastReceived: a later measurement of a signal replaces the earlier one of the same frame.
                    frame.Item1.Measurements[measurement.Key] = measurement;
                }
            }
        }

        /// <summary>
        /// Called once per frame, in time order; index is the frame's number within its second.
        /// </summary>
        protected abstract void PublishFrame(IFrame frame, int index);

        private void PublishReadyFrames(bool all)
        {
            List<Frame> ready = new List<Frame>();
            DateTime now = DateTime.UtcNow;
            lock (_framesLock)
            {
                foreach (var pair in _frames.ToList())
                {
                    if (!all && (now - pair.Value.Item2).TotalSeconds < LagTime)
                        break;
                    ready.Add(pair.Value.Item1);
                    _frames.Remove(pair.Key);
                    _lastPublishedTimestamp = pair.Key;
                }
            }
            foreach (Frame frame in ready)
            {
                PublishFrame(frame, FrameIndex(frame.Timestamp));
            }
        }

        private long RoundToFrame(long timestamp)
        {
            if (FramesPerSecond <= 0)
                return timestamp;
            long frameTicks = Ticks.PerSecond / FramesPerSecond;
            long second = timestamp - timestamp % Ticks.PerSecond;
            return second + (long)Math.Round((double)(timestamp - second) / frameTicks) * frameTicks;
        }

        private int FrameIndex(long timestamp)
        {
            if (FramesPerSecond <= 0)
                return 0;
            return (int)(timestamp % Ticks.PerSecond / (Ticks.PerSecond / FramesPerSecond));
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
