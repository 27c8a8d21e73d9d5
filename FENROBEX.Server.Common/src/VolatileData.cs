/*
 * Holds a value along with the time it was last set, and reports it as valid only until a
 * threshold has passed since then. Every instance of one closed generic type shares a Stopwatch
 * started in the static constructor, so timestamps are offsets from that start rather than clock
 * times. Setting Value refreshes the timestamp and marks the data valid, Invalidate clears that
 * mark, and IsValid checks both the mark and the age. Reading Value or using the implicit
 * conversion returns the data whether or not it is valid.
 */
using System;
using System.Diagnostics;

namespace FENROBEX.Server.Common
{
    /// <summary>
    /// A wrapper class for data that becomes invalid after x time has elapsed since last set time.
    /// NOTE: The time is based on the number of ticks since the static constructor has been called.
    /// </summary>
    public class VolatileData<T>
    {
        /// <summary>
        /// The default threshold applies only to the constructor that takes data alone.
        /// </summary>
        private readonly static TimeSpan        DEFAUT_VALID_TIME_THRESHOLD = TimeSpan.FromSeconds(60);
        private static Stopwatch                _Timer;
        private volatile object                 _Lock = new Object();
        private TimeSpan                        _ValidTimeThreshold;
        private T                               _Data = default(T);
        private TimeSpan                        _LastUpdatedTimeStamp;
        private volatile Boolean                _IsValid = false;

        static VolatileData()
        {
            _Timer = new Stopwatch();
            _Timer.Start();
        }

        public VolatileData(T Data)
            : this(Data, DEFAUT_VALID_TIME_THRESHOLD)
        { }

        /// <summary>
        /// Assigning Value sets the valid flag, so the next line has to clear it again; without it
        /// a new, empty instance would report itself valid.
        /// </summary>
        public VolatileData(TimeSpan ValidTimeThreshold)
        {
            _ValidTimeThreshold = ValidTimeThreshold;
            Value = default(T);
            _IsValid = false;
        }

        public VolatileData(T Data, TimeSpan ValidTimeThreshold)
        {
            _ValidTimeThreshold = ValidTimeThreshold;
            Value = Data;
        }

        #region Public Methods/Properties

        /// <summary>
        /// Converting a null VolatileData throws NullReferenceException.
        /// </summary>
        public static implicit operator T(VolatileData<T> VolatileData)
        {
            return VolatileData._Data;
        }

        public T Value
        {
            set
            {
                _Data = value;
                _LastUpdatedTimeStamp = _Timer.Elapsed;
                _IsValid = true;
            }
            get
            { return _Data; }
        }

        private TimeSpan ElapsedTimeSinseLastUpdate
        { get { return _Timer.Elapsed - _LastUpdatedTimeStamp; } }

        public TimeSpan ValidTimeThreshold
        { get { return _ValidTimeThreshold; } }

        /// <summary>
        /// This can go negative after expiry. For example, with a 60 s threshold and the last set
        /// 75 s ago, it gives -15 s. It also ignores Invalidate.
        /// </summary>
        public TimeSpan RemainingValidTime
        { get { return ValidTimeThreshold - ElapsedTimeSinseLastUpdate; } }

        public bool IsValid
        {
            get
            {
                lock(_Lock)
                {
                    if (!_IsValid)
                        return false;
                    // The comparison is strict. With a 60 s threshold and a value set at timer 10
                    // s, a check at 69 s is valid and one at 70 s is not.
                    if (ElapsedTimeSinseLastUpdate < _ValidTimeThreshold)
                        return true;
                    return false;
                }
            }

        }

        public void Invalidate()
        {
            _IsValid = false;
        }

        #endregion
    }
}
