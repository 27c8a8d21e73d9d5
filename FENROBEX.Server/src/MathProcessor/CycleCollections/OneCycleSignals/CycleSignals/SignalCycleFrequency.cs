/*
 * Stores one cycle's frequency, given at construction, with start and end times set later by
 * InitTimes and parameters kept by CheckParameters.
 */
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.CommonTask;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;

namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals
{
    public class SignalCycleFrequency : ICycleSignal
    {
        protected CalculateParameters _params = null;   
        protected double _frequencyValue = 0.0;
        protected bool _isFrequencyValid = false;
        protected long _startTime = 0;
        protected long _endTime = 0;


        /// <summary>
        /// The frequency is supplied ready-made; FrequencyValue returns it unchanged.
        /// </summary>
        public SignalCycleFrequency(double freq) {
            _frequencyValue = freq;
        }


        bool ICycleSignal.IsCalcFlicker { get; set; }


        public double FrequencyValue { get { return _frequencyValue; } }
        public long StartTime { get { return _startTime; } }
        public long EndTime { get { return _endTime; } }

        /// <summary>
        /// Both times stay 0 until this is called, and they are stored without checking that
        /// startTime precedes endTime.
        /// </summary>
        public void InitTimes(long startTime, long endTime)
        {
            _startTime = startTime;
            _endTime = endTime;
        }

        public void Calculate()
        {

        }

        /// <summary>
        /// Only keeps the parameters reference, without validating it.
        /// </summary>
        public void CheckParameters(CalculateParameters parameters)
        {
            _params = parameters;
        }

        /// <summary>
        /// Every call throws NotSupportedException, so callers must not pass cycle flags here.
        /// </summary>
        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new System.NotSupportedException();
        }
    }
}
