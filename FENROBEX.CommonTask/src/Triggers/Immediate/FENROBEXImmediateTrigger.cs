/*
 * Immediate trigger settings hold a run-now flag, a running time and a data start/end window, all
 * as raw long values passed through unchanged.
 */
using FENROBEX.Data.Tasks;

namespace FENROBEX.Data.Triggers.Immediate
{
    public class FENROBEXImmediateTrigger : IPQSTrigger
    {
        /// <summary>
        /// Only RunNow is fixed at construction; the three time values stay settable afterward.
        /// </summary>
        public bool RunNow { get; private set; }

        public long RunningTime { get; set; }

        public long DataStartTime { get; set; }

        public long DataEndTime { get; set; }

        public FENROBEXImmediateTrigger(
            bool runNow,
            long runningTime,
            long dataStartTime,
            long dataEndTime
        )
        {
            RunNow = runNow;
            RunningTime = runningTime;
            DataStartTime = dataStartTime;
            DataEndTime = dataEndTime;
        }
    }
}
