/*
 * Holds the cycle data and frequency of one physical signal behind the ICycleSignal interface
 * without computing anything itself. InitTimes does nothing, and each of the other ICycleSignal
 * methods throws NotSupportedException.
 */
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;


namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals
{
    public class PhysicalCycleSignal : ICycleSignal
    {
        public SignalCycleData CycleData { get; set; }
        public double Frequency { get; set; }

        public PhysicalCycleSignal(SignalCycleData cycleData, double freqValue)
        {
            CycleData = cycleData;
            Frequency = freqValue;
        }

        #region ICycleSignal Members

        public void InitTimes(long startTime, long endTime)
        {
        }

        /// <summary>
        /// Calculate, CheckParameters and InitFlagsCycleInfo all throw, so generic code that drives
        /// ICycleSignal instances must not call them on this type.
        /// </summary>
        public void Calculate()
        {
            throw new System.NotSupportedException();
        }

        public void CheckParameters(CalculateParameters Params)
        {
            throw new System.NotSupportedException();
        }

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new System.NotSupportedException();
        }

        bool ICycleSignal.IsCalcFlicker { get; set; }

        #endregion
    }
}
