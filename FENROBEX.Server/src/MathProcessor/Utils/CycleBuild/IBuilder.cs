using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;

namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild
{
    public interface IBuilder
    {
        /// <summary>
        /// newSignalsCycle is passed by ref, so the builder may replace the caller's instance.
        /// </summary>
        void Build(CalculatedParametersCollections calculatedParametersCollections,ref SignalsCycle newSignalsCycle);
        /// <summary>
        /// A call to this empties the build.
        /// </summary>
        void InitNextCycle();
    }
}
