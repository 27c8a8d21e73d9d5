/*
 * Holds per-cycle frequency data for one interval as an ICycleSignal. The data is the start times,
 * end times and frequency values. Data enters only through InitiateData and leaves through the
 * read-only properties. The lifecycle methods InitTimes, Calculate, CheckParameters and
 * InitFlagsCycleInfo do nothing, so whatever the caller supplies is exactly what gets read back.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public class SignalClassAFrequency : ICycleSignal
    {
        private long[] _startTime;
        private long[] _endTime;
        private double[] _frequencyData;


        public SignalClassAFrequency()
        {
            _startTime = null;
            _endTime = null;
            _frequencyData = null;
        }

        public void InitTimes(long startTime, long endTime)
        {
        }

        /// <summary>
        /// Keeps the caller's array references as given, so later changes to those arrays show
        /// through the properties; passing null leaves the matching property null.
        /// </summary>
        public void InitiateData(long[] mStartTime, long[] mEndTime, double[] mFrequencyData)
        {
            _startTime = mStartTime;
            _endTime = mEndTime;
            _frequencyData = mFrequencyData;
        }

        public long[] StartTime
        {
            get
            {
                return _startTime;
            }
        }
        public long[] EndTime
        {
            get
            {
                return _endTime;
            }
        }

        public double[] FrequencyData
        {
            get
            {
                return _frequencyData;
            }
        }

        /// <summary>
        /// Fixed at 1 whatever data is held, whereas the triple signal takes its nominal from its
        /// first phase.
        /// </summary>
        public double Nominal
        {
            get { return 1; }
        }

        bool ICycleSignal.IsCalcFlicker { get; set; }

        public void Calculate()
        {
        }

        public void CheckParameters(CalculateParameters Params)
        {
        }


        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
        }
    }
}
