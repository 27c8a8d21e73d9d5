/*
 * Declares the calls a one-cycle signal takes: a parameter check, start and end times, first, last
 * and binary flags, Calculate, and a flicker switch.
 */
using FENROBEX.Server.MathProcessor.Data;
namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces
{
    public interface ICycleSignal
    {
        void Calculate();
        void CheckParameters(CalculateParameters Params);
        void InitTimes(long startTime, long endTime);
        void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary);
        bool IsCalcFlicker { get; set; }
    }
}
