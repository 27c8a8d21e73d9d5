/*
 * Extends IBuilder's Build and InitNextCycle with two setters: one links the previous cycle and
 * its first, last and binary flags, and one stores the request's start and end times.
 */
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public interface IBuilderHalfCycle
    {
        void Build(CalculatedParametersCollections calculatedParametersCollections,ref SignalsCycle newSignalsCycle);
        /// <summary>
        /// A call to this empties the build.
        /// </summary>
        void InitNextCycle();
        /// <summary>
        /// prevCycle is passed by ref, so the implementation can replace the caller's cycle
        /// reference.
        /// </summary>
        void SetFollowCycleSignal(ref SignalsCycle prevCycle,bool isFirstCycleInFirstDataObject,bool isLastCycleInLastDataObject, bool isBinaryResulotion);
        void SetHalfCycleMembers(long requestStartTime, long requestEndTime);
    }
}
