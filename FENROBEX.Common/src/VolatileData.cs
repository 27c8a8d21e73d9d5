/*
 * Holds a value that counts as valid only for a set time after it was last stored. Time comes from
 * one running Stopwatch shared by every instance with the same T, so validity follows elapsed time
 * rather than the wall clock. IsValid and TryGetData combine the stored-value flag, explicit
 * invalidation and that age.
 */
using System;
using System.Diagnostics;

namespace FENROBEX.Common
{
    public class VolatileData<T>
    {
        private static readonly TimeSpan DEFAUT_VALID_TIME_THRESHOLD = TimeSpan.FromSeconds(60);

        private static Stopwatch _Stopwatch;

        private TimeSpan _ValidTimeThreshold;

        private T _Data;
        private TimeSpan _LastUpdatedTimeStamp;

        private bool _HasValue;

        private bool _IsInvalid;


        static VolatileData()
        {
            _Stopwatch = new Stopwatch();
            _Stopwatch.Start();
        }

        public VolatileData()
            : this(DEFAUT_VALID_TIME_THRESHOLD)
        {
        }

        public VolatileData(TimeSpan ValidTimeThreshold)
        {
            _ValidTimeThreshold = ValidTimeThreshold;
            // SetValue stamps the time and sets the value flag, so resetting _HasValue afterwards
            // leaves a fresh instance without a value.
            SetValue(default(T));
            _HasValue = false;
        }

        public VolatileData(T Data, TimeSpan ValidTimeThreshold)
        {
            _ValidTimeThreshold = ValidTimeThreshold;
            SetValue(Data);
            _HasValue = true;
        }

        private Object _Lock = new Object();

        public void SetValue(T Data)
        {
            _Data = Data;
            _LastUpdatedTimeStamp = _Stopwatch.Elapsed;
            _HasValue = true;
            _IsInvalid = false;
        }

        public void InvalidateData()
        {
            _IsInvalid = true;
        }

        public void Clear()
        {
            lock(_Lock)
            {
                _Data = default(T);
                _HasValue = false;
                _IsInvalid = true;
                _LastUpdatedTimeStamp = _Stopwatch.Elapsed;
            }
        }

        /// <summary>
        /// Returns the stored data whether or not it is still valid; use TryGetData or IsValid to
        /// check.
        /// </summary>
        public static implicit operator T(VolatileData<T> VolatileData)
        {
            return VolatileData._Data;
        }

        /// <summary>
        /// Data is handed out even when the result is false.
        /// </summary>
        public bool TryGetData(out T Data)
        {
            lock(_Lock)
            {
                Data = _Data;
                return IsValid;
            }
        }


        private TimeSpan ElapsedTimeSinseLastUpdate
        {
            get
            {
                return _Stopwatch.Elapsed - _LastUpdatedTimeStamp;
            }
        }

        public bool IsValid
        {
            get
            {
                lock(_Lock)
                {
                    if(!_HasValue)
                    {
                        return false;
                    }
                    if(_IsInvalid)
                    {
                        return false;
                    }
                    // The comparison is strictly less: with the default 60 second threshold, data
                    // set at watch time 10 s stays valid up to just before 70 s.
                    return ElapsedTimeSinseLastUpdate < _ValidTimeThreshold;
                }
            }
        }

        public bool HasValue
        {
            get
            {
                return _HasValue;
            }
        }

    }
}
