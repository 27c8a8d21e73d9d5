/*
 * Holds one cycle of a signal as harmonic phasors: parallel arrays of harmonic orders, real parts
 * and imaginary parts, plus a nominal scale. It also holds the cycle's time window in DateTime
 * ticks, derived from its frequency. The full constructor turns the frequency into a duration and
 * end time. It also finds three array positions: the DC entry, the first harmonic above DC, and
 * the last harmonic within the per-nominal order limit. SampleGroup reads the DC and
 * first-harmonic positions instead of searching for them. The short constructor and ShallowClone
 * share the arrays and carry no timing, and the StartTime and Frequency setters recompute the
 * derived times.
 */
using System;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class CycleBase
    {
        /// <summary>
        /// DateTime ticks are 100 ns, so one millisecond is 10000 ticks; start, end and duration
        /// are kept in these ticks, while DurationInSeconds is in seconds.
        /// </summary>
        private const long MILLISECOND_IN_TICKS = 10000;
        private const long MILLISECOND_IN_ONE_SECOND = 1000;

        private long _StartTime;
        private long _EndTime;
        private long _Duration;
        private double _DurationInSecodes;
        private double _Frequency;
        private int[] _HarmonicIndex;
        private double[] _Real;
        private double[] _Image;
        private double _Nominal;
        private BaseFrequency _FrequencyNominal;

        private int _Index_Of_DC;//the first Harmoinc in classA is the DC
        /// <summary>
        /// Like the other two position fields, this holds an array position, not a harmonic order,
        /// and -1 marks that none exists; the full constructor sets all three, while the short
        /// constructor leaves them at 0 until they are assigned.
        /// </summary>
        private int _Index_Of_First_Harmonic_Grather_Than_DC;
        private int _Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA;

        #region Ctor
        /// <summary>
        /// Part of CycleGroup
        /// </summary>
        public CycleBase(int[] HarmonicIndex, double[] Real, double[] Image, double Nominal)
        {
            // Arrays are kept by reference, not copied; time, duration, frequency and the three
            // position fields stay at their default 0, so callers set what they need, as
            // ShallowClone does.
            this._HarmonicIndex = HarmonicIndex;
            this._Real = Real;
            this._Image = Image;
            this._Nominal = Nominal;
        }

        public CycleBase(long StartTime, double Frequency, int[] HarmonicIndex, double[] Real, double[] Image, double Nominal, BaseFrequency FrequencyNominal)
        {
            this._Frequency = Frequency;
            // Example: Frequency 50 gives 0.02 s, then 20 ms, then a Duration of 200000 ticks, so
            // EndTime = StartTime + 200000.
            _DurationInSecodes = 1.0 / _Frequency;
            double DurationInSecondsMs = _DurationInSecodes * MILLISECOND_IN_ONE_SECOND;
            // The cast truncates toward zero, dropping any fractional tick; 60 Hz gives 16.666…
            // ms, which becomes 166666 ticks.
            this._Duration = (long)(DurationInSecondsMs * MILLISECOND_IN_TICKS);// Convert ms to ticks

            this._StartTime = StartTime;
            this._EndTime = StartTime + _Duration;

            this._HarmonicIndex = HarmonicIndex;
            this._Real = Real;
            this._Image = Image;
            this._Nominal = Nominal;

            this._FrequencyNominal = FrequencyNominal;

            //-------------
            //-------------
            _Index_Of_DC = -1;
            _Index_Of_First_Harmonic_Grather_Than_DC = -1;
            _Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA = -1;
            // DC is recognised only when the first entry has order 0; a zero order at any other
            // position is not looked for.
            if ((_HarmonicIndex.Length > 0) && (_HarmonicIndex[0] == 0))
            {
                _Index_Of_DC = 0;
            }
            // The first harmonic above DC is the entry right after DC, or entry 0 when there is no
            // DC; an empty array or a DC-only array leaves -1.
            if (_Index_Of_DC == 0 && _HarmonicIndex.Length > 1)
            {
                _Index_Of_First_Harmonic_Grather_Than_DC = 1;
            }
            else if (_Index_Of_DC == -1 && _HarmonicIndex.Length > 0)
            {
                _Index_Of_First_Harmonic_Grather_Than_DC = 0;
            }
            int Index_Maximum_Harmonic;

            // Any nominal other than Freq50Hz uses 42 as the highest order.
            if (FrequencyNominal == BaseFrequency.Freq50Hz)
            {
                Index_Maximum_Harmonic = 50;
            }
            else
            {
                Index_Maximum_Harmonic = 42;
            }
            // Scans from the end for the last entry whose order is at most the limit; orders
            // {0,1,2,…,60} at 50 Hz give position 50. If every order exceeds the limit, the field
            // stays -1.
            for (int i = _HarmonicIndex.Length - 1; i >= 0; i--)
            {
                if (_HarmonicIndex[i] <= Index_Maximum_Harmonic)
                {
                    _Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA = i;
                    break;
                }
            } 
        }
        #endregion

        #region Properties
        public long StartTime
        {
            set
            {
                this._StartTime = value;
                // Moving the start shifts EndTime by the current Duration, so the window keeps its
                // length.
                this._EndTime = this.StartTime + this._Duration;
            }
            get
            {
                return this._StartTime;
            }
        }
        public long EndTime { get { return this._EndTime; } }
        public DateTime StartTimeDT { get { return new DateTime(this._StartTime); } }
        public DateTime EndTimeDT { get { return new DateTime(this._EndTime); } }

        public long Duration { get { return this._Duration; } }
        public double DurationInSeconds { get { return this._DurationInSecodes; } }
        public int[] HarmonicIndex { get { return this._HarmonicIndex; } }
        public double[] Real { get { return this._Real; } }
        public double[] Image { get { return this._Image; } }
        public double Nominal { get { return this._Nominal; } }
        public BaseFrequency FrequencyNominal { get { return this._FrequencyNominal; } set { _FrequencyNominal = value; } }

        public double Frequency
        {
            set
            {
                // Recomputes both durations the same way the constructor does but leaves EndTime
                // unchanged; EndTime follows the new Duration only when StartTime is next
                // assigned.
                this._Frequency = value;
                this._DurationInSecodes = 1.0 / this._Frequency;
                double DurationInSecondsMs = this._DurationInSecodes * MILLISECOND_IN_ONE_SECOND;
                this._Duration = (long)(DurationInSecondsMs * MILLISECOND_IN_TICKS);// Convert ms to ticks
            }
            get { return this._Frequency; }
        }

        public int IndexOfFirstHarmonicGraterThanDC { get { return _Index_Of_First_Harmonic_Grather_Than_DC; } set { this._Index_Of_First_Harmonic_Grather_Than_DC = value; } }
        public int IndexOfLastHarmonicSmallerThanMaxHarmonicInClassA { get { return _Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA; } set { this._Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA = value; } }
        public int IndexOfDC { get { return _Index_Of_DC; } set { this._Index_Of_DC = value; } }
        #endregion

        public bool IsPartOf(long Time)
        {
            // Both ends are inclusive and the end is recomputed from Duration, so a time exactly
            // on the boundary of two back-to-back cycles matches both.
            if (Time >= this._StartTime && Time <= this._StartTime + this.Duration)
            {
                return true;
            }
            return false;
        }
        public void Validate()
        {
            // Only NaN is rejected; a zero or infinite frequency passes.
            if (double.IsNaN(this._Frequency))
            {
                throw new Exception("Frequency is NaN");
            }
        }
        public CycleBase ShallowClone()
        {
            // The clone shares the same arrays, so writing into its Real or Image changes this
            // cycle too; start, end, duration and frequency are not copied and stay 0.
            CycleBase Ret = new CycleBase(this._HarmonicIndex, this._Real, this._Image, this._Nominal);
            Ret.FrequencyNominal = this._FrequencyNominal;

            Ret.IndexOfDC = this._Index_Of_DC;
            Ret.IndexOfFirstHarmonicGraterThanDC = this._Index_Of_First_Harmonic_Grather_Than_DC;
            Ret.IndexOfLastHarmonicSmallerThanMaxHarmonicInClassA = this._Index_Of_Last_Harmonic_Smaller_Than_Max_Harmonic_In_ClassA;

            return Ret;
        }
        public override string ToString()
        {
            DateTime iStartTimeDT = this.StartTimeDT;
            DateTime iEndTimeDT = this.EndTimeDT;

            // Only the time of day to the millisecond is shown; the date part of both tick values
            // is dropped.
            string StartTimeDTString = iStartTimeDT.Hour.ToString("D2") + ":" + iStartTimeDT.Minute.ToString("D2") + ":" + iStartTimeDT.Second.ToString("D2") + "." + iStartTimeDT.Millisecond.ToString("D3");
            string EndTimeDTString = iEndTimeDT.Hour.ToString("D2") + ":" + iEndTimeDT.Minute.ToString("D2") + ":" + iEndTimeDT.Second.ToString("D2") + "." + iEndTimeDT.Millisecond.ToString("D3");
            return "StartTime: " + StartTimeDTString + "  EndTime: " + EndTimeDTString;

        }
    }
}
