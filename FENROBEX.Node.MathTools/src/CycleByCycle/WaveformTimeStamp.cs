/*
 * Produces evenly spaced timestamps for the points of one waveform frame between a start and an
 * end time. The vector is computed once and cached until ClearTimeStampCache is called.
 */
namespace FENROBEX.Node.MathTools.CycleByCycle {
    public class WaveformTimeStamp {
        long _StartTime;
        long _EndTime;
        int _NumberOfPoints;

        long[] _AllWaveformRimeVector;

        public WaveformTimeStamp(long StartTime, long EndTime, int NumberOfPoints) {
            _StartTime = StartTime;
            _EndTime = EndTime;
            _NumberOfPoints = NumberOfPoints;
            _AllWaveformRimeVector = null;
        }

        /// <summary>
        /// Point i gets start plus i/N of the span, truncated. For example, start 0, end 1000 and N
        /// = 4 give 0, 250, 500 and 750, so the end time is never included.
        /// </summary>
        public long[] GetWaveformTimeVector() {
            if (_AllWaveformRimeVector == null) {
                _AllWaveformRimeVector = new long[_NumberOfPoints];
                double integerPartOfFrame = _EndTime - _StartTime;
                for (int i = 0; i < _NumberOfPoints; i++) {
                    double pointFractionalPart = (double)i / (double)_NumberOfPoints;
                    double pointIntegerPart = pointFractionalPart * integerPartOfFrame;
                    _AllWaveformRimeVector[i] = _StartTime + (long)pointIntegerPart;
                }
            }

            return _AllWaveformRimeVector;
        }

        public void ClearTimeStampCache() {
            _AllWaveformRimeVector = null;
        }

        /// <summary>
        /// Spacing between points, truncated toward zero.
        /// </summary>
        public long Duration {
            get {
                double duration = (_EndTime - _StartTime) / (double)_NumberOfPoints;
                return (long)duration;
            }
        }
    }
}
