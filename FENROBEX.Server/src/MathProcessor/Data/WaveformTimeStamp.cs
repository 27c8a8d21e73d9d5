/*
 * Spreads a start-to-end time span over a number of sample points and returns per-point start and
 * end time arrays, built on first request and cached in the object. GetWaveformTimeVector and
 * GetRMSRWTimeVector fill the same cache, so whichever runs first decides the contents until
 * ClearTimeStampCache resets it. The copy constructor duplicates any cached arrays.
 */
namespace FENROBEX.Server.MathProcessor.Data
{
    public class WaveformTimeStamp
    {
        long _startTime;
        long _endTime;
        /// <summary>
        /// Span length taken once in the constructor; it is never recomputed.
        /// </summary>
        long _durationTicks;
        int _numberOfPoints;
        long[] _allWaveformStartTimeVector;
        long[] _allWaveformEndTimeVector;

        public long FirstStartTime { get { return _startTime; } }

        public long LastEndTime { get { return _endTime; } }


        public WaveformTimeStamp(long startTime, long endTime, int numberOfPoints)
        {

            _startTime = startTime;
            _endTime = endTime;
            _durationTicks = _endTime - _startTime;
            _numberOfPoints = numberOfPoints;
            _allWaveformStartTimeVector = null;
            _allWaveformEndTimeVector = null;
        }

        public WaveformTimeStamp(WaveformTimeStamp wave)
        {
            _startTime = wave._startTime;
            _endTime = wave._endTime;
            _durationTicks = wave._durationTicks;
            _numberOfPoints = wave._numberOfPoints;

            // Arrays are copied element by element, so the copy's cache is independent of the
            // source's.
            if (wave._allWaveformStartTimeVector != null)
            {
                _allWaveformStartTimeVector = new long[wave._allWaveformStartTimeVector.Length];
                wave._allWaveformStartTimeVector.CopyTo(_allWaveformStartTimeVector, 0);
            }

            if (wave._allWaveformEndTimeVector != null)
            {
                _allWaveformEndTimeVector = new long[wave._allWaveformEndTimeVector.Length];
                wave._allWaveformEndTimeVector.CopyTo(_allWaveformEndTimeVector, 0);
            }
        }


        public void GetWaveformTimeVector(out long[] startTimeVector, out long[] endTimeVector)
        {
            if (_allWaveformStartTimeVector == null)
            {
                // Expects at least one point: with zero, writing element 0 below throws.
                _allWaveformStartTimeVector = new long[_numberOfPoints];
                _allWaveformEndTimeVector = new long[_numberOfPoints];

                _allWaveformStartTimeVector[0] = _startTime;
                for (int i = 1; i < _numberOfPoints; i++)
                {
                    // Boundaries split the span evenly: start 0, end 100 and 4 points give starts
                    // 0, 25, 50, 75 and ends 25, 50, 75, 100; each end is the next start, so the
                    // points tile the span without gaps.
                    double dt = ((double)i / _numberOfPoints) * _durationTicks;
                    _allWaveformStartTimeVector[i] = _startTime + (long)dt;
                    _allWaveformEndTimeVector[i - 1] = _allWaveformStartTimeVector[i];
                }
                // The last end is taken from _endTime so truncation cannot leave the final point
                // short.
                _allWaveformEndTimeVector[_numberOfPoints - 1] = _endTime;
            }

            startTimeVector = _allWaveformStartTimeVector;
            endTimeVector = _allWaveformEndTimeVector;
        }

        const int RMS_RWSampleNumber = 1024;
        public void GetRMSRWTimeVector(out long[] startTimeVector, out long[] endTimeVector)
        {
            if (_allWaveformStartTimeVector == null)
            {
                _allWaveformStartTimeVector = new long[_numberOfPoints];
                _allWaveformEndTimeVector = new long[_numberOfPoints];

                _allWaveformStartTimeVector[0] = _startTime;
                //duration
                long rwWaveFormSize = _durationTicks / 2;
                _allWaveformEndTimeVector[0] = _startTime + rwWaveFormSize;

                for (int i = 1; i < _numberOfPoints; i++)
                {
                    // Example: span 1024 and three points give starts 0, 1, 2 and ends 512, 513,
                    // then the last end is forced to 1024 below.
                    double dt = ((double)i / RMS_RWSampleNumber) * _durationTicks;
                    _allWaveformStartTimeVector[i] = _startTime + (long)dt;
                    _allWaveformEndTimeVector[i] = _allWaveformStartTimeVector[i] + rwWaveFormSize;
                }
                _allWaveformEndTimeVector[_numberOfPoints - 1] = _endTime;
            }

            startTimeVector = _allWaveformStartTimeVector;
            endTimeVector = _allWaveformEndTimeVector;
        }

        public void ClearTimeStampCache()
        {
            _allWaveformStartTimeVector = null;
            _allWaveformEndTimeVector = null;
        }

        /// <summary>
        /// Average sample length, truncated: 20,000,000 over 1000 points gives 20,000.
        /// </summary>
        public long OneSampleDuration { get { return (long)(_durationTicks / (double)_numberOfPoints); } }
    }
}
